#pragma warning disable // Disable all warnings

namespace Lorronix.Library.Content.Nextcloud.Core
{
    /// <summary>
    /// Defines the possible input and output shape types for the TaskProcessing API
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TaskProcessingShapeType
    {

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Number")]
        [System.Runtime.Serialization.EnumMember(Value = @"Number")]
        Number = 0,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Text")]
        [System.Runtime.Serialization.EnumMember(Value = @"Text")]
        Text = 1,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Audio")]
        [System.Runtime.Serialization.EnumMember(Value = @"Audio")]
        Audio = 2,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Image")]
        [System.Runtime.Serialization.EnumMember(Value = @"Image")]
        Image = 3,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Video")]
        [System.Runtime.Serialization.EnumMember(Value = @"Video")]
        Video = 4,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("File")]
        [System.Runtime.Serialization.EnumMember(Value = @"File")]
        File = 5,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("Enum")]
        [System.Runtime.Serialization.EnumMember(Value = @"Enum")]
        Enum = 6,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfNumbers")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfNumbers")]
        ListOfNumbers = 7,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfTexts")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfTexts")]
        ListOfTexts = 8,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfImages")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfImages")]
        ListOfImages = 9,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfAudios")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfAudios")]
        ListOfAudios = 10,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfVideos")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfVideos")]
        ListOfVideos = 11,

        [System.Text.Json.Serialization.JsonStringEnumMemberName("ListOfFiles")]
        [System.Runtime.Serialization.EnumMember(Value = @"ListOfFiles")]
        ListOfFiles = 12,

    }

}

#pragma warning restore // Restore all warnings
