/*
 * The logging contract LogManager hands out; its one implementation passes each message to the
 * engine's log.
 */
namespace TellaDor.Log
{
    public interface IExtendedLogger
    {
        void Log(string message);
    }
}
