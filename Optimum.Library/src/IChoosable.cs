/*
 * Interface with one parameterless void operation, ShowChoice, and no state.
 */
namespace Optimum.Library
{
    public interface IChoosable
    {
        void ShowChoice();
    }
}
