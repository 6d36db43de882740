/*
 * Says whether an adorner is placed inside or outside its element.
 */
namespace Prinera.Client.Views.Shared
{
    public enum AdornerPlacement
    {
        Inside,
        Outside
    }
}
