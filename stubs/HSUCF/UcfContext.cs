// Stand-in for the HSUCF framework (HSUCF.WPF.Core): the program's error log, written to standard error.
using System;

namespace HSUCF.WPF.Core
{
    public static class UcfContext
    {
        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="message"></param>
        public static void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
