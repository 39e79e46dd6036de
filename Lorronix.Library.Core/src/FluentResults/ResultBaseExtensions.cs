using System.Collections.Generic;
using System.Text;

// ReSharper disable once CheckNamespace
namespace FluentResults;

/// <summary>
///     Variety of extension methods wrapping <see cref="ResultBase" /> instances.
/// </summary>
public static class ResultBaseExtensions
{
    /// <summary>
    /// Shared by every overload that takes no separator, so all of them use one newline source.
    /// </summary>
    private static readonly SystemEnvironmentProvider s_environmentProvider = new SystemEnvironmentProvider();

    /// <summary>
    ///   Creates a separated <see cref="string"/> from all success messages given the respective result instance.
    ///   Uses the very environment's new line char.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    public static string SuccessesToString(this ResultBase resultBase)
    {
        return resultBase.SuccessesToString(s_environmentProvider.NewLine);
    }

    /// <summary>
    ///   Creates a separated <see cref="string"/> from all success messages given the respective result instance.
    ///   Uses the given new line token.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="lineBreak">
    /// A <see cref="string"/> optionally encoding a new line, e.g. - ","
    /// </param>
    public static string SuccessesToString(this ResultBase resultBase, string lineBreak)
    {
        return resultBase.SuccessesToString(new StringBuilder(), lineBreak);
    }

    /// <summary>
    ///   Creates a separated <see cref="string"/> from all success messages given the respective result instance.
    ///   Uses the very environment's new line char.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="stringBuilder">A <see cref="StringBuilder"/>.</param>
    public static string SuccessesToString(this ResultBase resultBase, StringBuilder stringBuilder)
    {
        return resultBase.SuccessesToString(stringBuilder, s_environmentProvider.NewLine);
    }

    /// <summary>
    ///   Creates a separated <see cref="string"/> from all success messages given the respective result instance.
    ///   Uses the given new line token.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="lineBreak">
    /// A <see cref="string"/> optionally encoding a new line, e.g. - ","
    /// </param>
    /// <param name="stringBuilder">A <see cref="StringBuilder"/>.</param>
    public static string SuccessesToString(this ResultBase resultBase, StringBuilder stringBuilder, string lineBreak)
    {
        return ReasonsToString(stringBuilder, resultBase.Successes, lineBreak);
    }

    /// <summary>
    ///   Creates a separated string from all error messages given the respective result instance.
    ///   Uses the very environment's new line char.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    public static string ErrorsToString(this ResultBase resultBase)
    {
        return resultBase.ErrorsToString(s_environmentProvider.NewLine);
    }

    /// <summary>
    ///   Creates a separated string from all error messages given the respective result instance.
    ///   Uses the given new line token.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="lineBreak">
    /// A <see cref="string"/> optionally encoding a new line, e.g. - ","
    /// </param>
    public static string ErrorsToString(this ResultBase resultBase, string lineBreak)
    {
        return resultBase.ErrorsToString(new StringBuilder(), lineBreak);
    }

    /// <summary>
    ///   Creates a separated string from all error messages given the respective result instance.
    ///   Uses the very environment's new line char.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="stringBuilder">
    /// A <see cref="StringBuilder"/>
    /// </param>
    public static string ErrorsToString(this ResultBase resultBase, StringBuilder stringBuilder)
    {
        return resultBase.ErrorsToString(stringBuilder, s_environmentProvider.NewLine);
    }

    /// <summary>
    ///   Creates a separated string from all error messages given the respective result instance.
    ///   Uses the given new line token.
    /// </summary>
    /// <param name="resultBase">The result instance.</param>
    /// <param name="stringBuilder">A <see cref="StringBuilder"/>.</param>
    /// <param name="lineBreak">
    /// A <see cref="string"/> optionally encoding a new line, e.g. - ","
    /// </param>
    public static string ErrorsToString(this ResultBase resultBase, StringBuilder stringBuilder, string lineBreak)
    {
        return ReasonsToString(stringBuilder, resultBase.Errors, lineBreak);
    }

    /// <summary>
    /// Appends to the given builder without clearing it, so existing content stays as a prefix. The
    /// separator goes only between messages: three reasons give "a,b,c", and none give just the
    /// builder's prior content.
    /// </summary>
    private static string ReasonsToString(StringBuilder stringBuilder, IReadOnlyCollection<IReason> reasons, string lineBreak)
    {
        var index = 0;

        var count = reasons.Count;
        foreach (var reason in reasons)
        {
            stringBuilder.Append(reason.Message);
            // Comparing against the count captured before the loop avoids a trailing separator
            // after the last message.
            if (index + 1 < count)
            {
                stringBuilder.Append(lineBreak);
            }

            index++;
        }

        return stringBuilder.ToString();
    }
}
