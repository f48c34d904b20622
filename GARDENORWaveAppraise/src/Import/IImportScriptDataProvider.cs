/*
 * Source of import data: an identifying URI and a Stream to parse.
 */
using System.IO;

namespace GARDENOR.WaveAppraise.Import
{
    public interface IImportScriptDataProvider
    {
        string URI { get; }
        Stream GetDataToParse();
    }
}
