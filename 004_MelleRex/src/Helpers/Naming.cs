using System.IO;

namespace MelleRex.Helpers
{
    class Naming
    {
        /// <summary>
        /// Retorna o nome do path com o arquivo ja no caminho final
        /// </summary>
        internal static string GetFileFullPath(string path, string fileName, string ext)
        {
            // The first candidate has no suffix; later ones become name_1, name_2 and so on until
            // no existing file has that name.
            int number = 1;
            var fullPath = Path.Combine(path, fileName + ext);
            while (File.Exists(fullPath))
            {
                fullPath = Path.Combine(path, $"{fileName}_{number}{ext}");
                number++;
            }
            return fullPath;
        }
    }
}
