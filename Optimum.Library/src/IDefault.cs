/*
 * Interface with one parameterless void operation, SetDefault, and no state.
 */
namespace Optimum.Library
{
    public interface IDefault
    {
        void SetDefault();
    }
}
