/*
 * Interface with one parameterless void operation, SuggestValue, and no state.
 */
namespace Optimum.Library
{
    public interface ISuggestable
    {
        void SuggestValue();
    }
}
