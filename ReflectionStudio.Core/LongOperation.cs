using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows the wait cursor on its owner for as long as it lives.
    /// </summary>
    public class LongOperation : IDisposable
    {
        private FrameworkElement owner;
        private Cursor previous;

        public LongOperation(FrameworkElement owner, string message)
        {
            this.owner = owner;
            previous = owner.Cursor;
            owner.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            owner.Cursor = previous;
        }
    }
}
