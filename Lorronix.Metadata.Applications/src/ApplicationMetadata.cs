/*
 * Carries an application's identity, entry point, engine, platform, versions, locales and run
 * modes, read and written as YAML through SharpYaml attributes. The private UnityVersion property
 * accepts an older key on read and forwards it into EngineVersion, but never appears in output.
 * The copy constructor copies the public values field by field.
 */
using System.Collections.Generic;
using SharpYaml;
using SharpYaml.Serialization;

namespace Lorronix.Metadata.Applications
{
    // クライアントへ送信するアプリケーション情報
    // ここを変更したらlibuserland/libapplications/include/ApplicationMetadata.hも合わせてください
    public class ApplicationMetadata
    {
        // ChEmu
        public string Identifier { get; set; }

        // Sample
        public string Name { get; set; }

        // Sample.exe
        public string EntryPoint { get; set; }

        // Unity etc.
        public EngineType Engine { get; set; }

        // Android or Windows etc.
        public PlatformType Platform { get; set; } = PlatformType.Windows;

        // Cpu architecture or Oculus Quest
        public string SubPlatform { get; set; }

        // SemVer Ex. 1.0.0-beta
        public string ApplicationVersion { get; set; }

        // SemVer Ex. 9.0.0-beta
        public string EngineVersion { get; set; }

        // deprecated
        [YamlInclude]
        [YamlIgnore(Condition = YamlIgnoreCondition.WhenWritingDefault)]
        private string UnityVersion
        {
            // Always returns null, so WhenWritingDefault drops this key whenever the object is
            // written.
            get { return null; }
            // Fills EngineVersion only while it is still empty, so a value already set there is
            // kept and this one is ignored.
            set { if (string.IsNullOrEmpty(EngineVersion)) EngineVersion = value; }
        }

        // SemVer Ex. 1.0.0-beta
        public string LorronixVersion { get; set; }

        public IEnumerable<string> Locales { get; set; }

        public IEnumerable<ApplicationRunMode> RunModes { get; set; }

        public ApplicationMetadata()
        {

        }

        /// <summary>
        /// Locales and RunModes are assigned by reference, so both objects share the same
        /// collections afterward.
        /// </summary>
        public ApplicationMetadata(ApplicationMetadata applicationMetadata)
        {
            Identifier = applicationMetadata.Identifier;
            Name = applicationMetadata.Name;
            EntryPoint = applicationMetadata.EntryPoint;
            Engine = applicationMetadata.Engine;
            Platform = applicationMetadata.Platform;
            SubPlatform = applicationMetadata.SubPlatform;
            ApplicationVersion = applicationMetadata.ApplicationVersion;
            EngineVersion = applicationMetadata.EngineVersion;
            LorronixVersion = applicationMetadata.LorronixVersion;
            Locales = applicationMetadata.Locales;
            RunModes = applicationMetadata.RunModes;
        }

        /// <summary>
        /// Unity is value 0, so Engine is Unity on a new instance until it is set.
        /// </summary>
        public enum EngineType
        {
            Unity,
            Unreal,
        }

        public enum PlatformType
        {
            Android,
            Windows,
            Player,
        }
    }
}
