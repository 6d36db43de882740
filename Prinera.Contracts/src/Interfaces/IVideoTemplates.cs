/*
 * Supplies the collection of available video templates.
 */
namespace Prinera.Contracts.Interfaces
{
    public interface IVideoTemplates
    {
        VideoTemplateCollection GetVideoTemplates();
    }
}
