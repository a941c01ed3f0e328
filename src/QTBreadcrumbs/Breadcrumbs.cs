using System;

namespace QTBreadcrumbs
{
    internal static class Breadcrumbs
    {
        /// <summary>
        /// Makes a typed path one the shell can browse: blanks and quotes trimmed, environment
        /// variables expanded.
        /// </summary>
        public static string MakeBrowsablePath(string path)
        {
            return Environment.ExpandEnvironmentVariables(path.Trim().Trim('"'));
        }
    }
}
