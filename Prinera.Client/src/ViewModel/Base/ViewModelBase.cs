/*
 * Abstract base for view models, adding nothing to ModelObject.
 */
namespace Prinera.Client.ViewModel.Base
{
    public abstract class ViewModelBase : ModelObject
    {
    }
}
