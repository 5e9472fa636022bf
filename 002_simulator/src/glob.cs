/*
 * Holds the base directory that input and output file paths are built from.
 */
namespace Simulatiemodel
{
    public static class glob
    {
        public static string baseDir;
    }
}
