/*
 * Plain pair of an integer id and display text for one action.
 */
namespace Prinera.Client.ViewModel.Abstraction
{
    public class UserInteractionAction
    {
        public int Id { get; set; }
        public string ActionText { get; set; }
    }
}
