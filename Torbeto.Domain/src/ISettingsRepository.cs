/*
 * A single Load call returns the Settings object, and no save is offered.
 */
namespace Torbeto.Domain
{
    public interface ISettingsRepository
    {
        Settings Load();
    }
}
