/*
 * Builds display strings from metadata. GetFileSystemName joins the name, the identifier and the
 * short version from GetLorronixShortVersion, and returns null when any piece is missing.
 */
using System;

namespace Lorronix.Metadata.Applications
{
    public static partial class ApplicationMetadataExtensions
    {
        /// <summary>
        /// アプリケーション名＋識別子＋バージョンのひとまとまりを作成する。
        /// ファイルシステムの画面表示等で利用する。
        /// </summary>
        public static string GetFileSystemName(this ApplicationMetadata applicationMetadata)
        {
            var version = applicationMetadata.GetLorronixShortVersion();
            if (string.IsNullOrEmpty(applicationMetadata.Name)
             || string.IsNullOrEmpty(applicationMetadata.Identifier)
             || string.IsNullOrEmpty(version))
            {
                return null;
            }

            // Example: Name Sample, Identifier ChEmu and LorronixVersion 1.2.3 give
            // Sample-ChEmu-1.2.
            return $"{applicationMetadata.Name}-{applicationMetadata.Identifier}-{version}";
        }

        /// <summary>
        /// 互換性に影響する上位のxx.xx番目までのバージョンを取得する。
        /// ファイルシステムの画面表示等で利用する。
        /// </summary>
        public static string GetLorronixShortVersion(this ApplicationMetadata applicationMetadata)
        {
            // Version.TryParse rejects suffixed values such as 1.0.0-beta and lone numbers such as
            // 1, and these yield null.
            if (!Version.TryParse(applicationMetadata.LorronixVersion, out var lorronixVersion))
            {
                return null;
            }

            return lorronixVersion.ToString(2);
        }
    }
}
