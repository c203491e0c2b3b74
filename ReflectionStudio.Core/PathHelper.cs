using System;

namespace ReflectionStudio.Core
{
    public static class PathHelper
    {
        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
