#pragma warning disable // Disable all warnings

namespace Lorronix.Library.Content.Nextcloud.Core
{
    /// <summary>
    /// Defines Task statuses for the TaskProcessing API
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TaskProcessingTaskStatus
    {

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_CANCELLED")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_CANCELLED")]
        STATUS_CANCELLED = 0,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_FAILED")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_FAILED")]
        STATUS_FAILED = 1,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_SUCCESSFUL")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_SUCCESSFUL")]
        STATUS_SUCCESSFUL = 2,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_RUNNING")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_RUNNING")]
        STATUS_RUNNING = 3,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_SCHEDULED")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_SCHEDULED")]
        STATUS_SCHEDULED = 4,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("STATUS_UNKNOWN")]
        [System.Runtime.Serialization.EnumMember(Value = @"STATUS_UNKNOWN")]
        STATUS_UNKNOWN = 5,

    }

}

#pragma warning restore // Restore all warnings
