using Ionic.Zip;
using System.IO;
using ZipFile = Ionic.Zip.ZipFile;

namespace Prinera.ClientServerShared.Utilities.Compression
{
    public class CompressionManager
    {
        /// <summary>
        /// Used to uncompress .zip files
        /// </summary>
        /// <param name="filePath">Uncompress file index along with path.</param>
        /// <param name="destinationFolder">Path where uncompressed files are to saved/</param>
        public static void Uncompress(string filePath, string destinationFolder)
        {
            using (ZipFile zip = ZipFile.Read(filePath))
            {
                zip.ExtractAll(destinationFolder);
            }
        }
        /// <summary>
        /// Used to uncompress .zip files
        /// </summary>
        /// <param name="stream">Uncompress file stream</param>
        /// <param name="destinationFolder">Path where uncompressed files are to saved/</param>
        public static void Uncompress(Stream stream, string destinationFolder)
        {
            using (ZipFile zip = ZipFile.Read(stream))
            {
                zip.ExtractAll(destinationFolder);
            }
        }
    }
}
