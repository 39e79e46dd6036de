#pragma warning disable // Disable all warnings

namespace Lorronix.Library.Content.Nextcloud.ProvisioningApi
{
    /// <summary>
    /// Visibility scope.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum UserDetailsScope
    {

        [System.Text.Json.Serialization.JsonStringEnumMemberName("v2-private")]
        [System.Runtime.Serialization.EnumMember(Value = @"v2-private")]
        V2Private = 0,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("v2-local")]
        [System.Runtime.Serialization.EnumMember(Value = @"v2-local")]
        V2Local = 1,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("v2-federated")]
        [System.Runtime.Serialization.EnumMember(Value = @"v2-federated")]
        V2Federated = 2,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("v2-published")]
        [System.Runtime.Serialization.EnumMember(Value = @"v2-published")]
        V2Published = 3,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("private")]
        [System.Runtime.Serialization.EnumMember(Value = @"private")]
        Private = 4,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("contacts")]
        [System.Runtime.Serialization.EnumMember(Value = @"contacts")]
        Contacts = 5,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("public")]
        [System.Runtime.Serialization.EnumMember(Value = @"public")]
        Public = 6,

    }
}
#pragma warning restore // Restore all warnings
