/*
 * Supplies the ExtensionInfo whose Partner both InstrumentationDataSet and InstrumentationLogger
 * read.
 */
namespace Prinera.Contracts.Interfaces.Info
{
    public interface IInformation
    {
        void Init();

        ExtensionInfo ExtensionInfo();

    }
}
