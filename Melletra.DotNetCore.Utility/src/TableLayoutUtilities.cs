/*
 * Reads the number after the first underscore of a name, such as "cell_12", which gives 12. The
 * result is -1 when there is no underscore or when the rest is not an integer, as with "a_b_3".
 */
using System;

namespace Melletra.DotNetCore.Utility
{
    public static class TableLayoutUtilities
    {
        public static int GetIndexFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }
            int underScoreIndex = name.IndexOf("_");
            if (underScoreIndex < 0)
            {
                return -1;
            }
            try
            {
                return Convert.ToInt32(name.Substring(underScoreIndex + 1));
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
    }
}
