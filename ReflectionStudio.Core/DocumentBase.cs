using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// A report screen: the host creates it, hands it its settings through SetUp and then shows it.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
