/*
 * Declares one follow-up search that takes and returns a search view model.
 */
using Vech_API.ViewModels;

namespace Vech_API.Services
{
    public interface IFollowUpService
    {
        FollowUpSearchViewModel Search(FollowUpSearchViewModel model, out string message);
    }
}
