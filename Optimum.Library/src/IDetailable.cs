/*
 * Interface with one parameterless void operation, DetailValue, and no state.
 */
namespace Optimum.Library
{
    public interface IDetailable
    {
        void DetailValue();
    }
}
