/*
 * Joins the message of an exception and of every inner exception, outermost first, with no
 * separator between them.
 */
using System;
using System.Text;

namespace Lorronix.Applications.Errors;

public static class ErrorUtils
{
    public static string GetFullErrorMessage(Exception e)
    {
        StringBuilder sb = new StringBuilder();
        for (Exception? ex = e; ex != null; ex = ex.InnerException)
        {
            sb.Append(ex.Message);
        }
        return sb.ToString();
    }
}
