/*
 * Lets a type accept a CadMsg and return a true or false result.
 */
namespace Framework
{
    public interface IHandleMessages
    {
        bool HandleMessage(CadMsg msg);
    }
}
