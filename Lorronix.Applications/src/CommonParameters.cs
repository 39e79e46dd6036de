/*
 * String keys for shared parameters: icon, title, message, closeable flag and data. Each value
 * repeats its field's name.
 */
namespace Lorronix.Applications;

public static class CommonParameters
{
    public const string Icon = "Icon";

    public const string Title = "Title";

    public const string Message = "Message";

    public const string IsCloseable = "IsCloseable";

    public const string Data = "Data";
}
