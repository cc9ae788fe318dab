/*
 * Delivers a CadMsg to a listener, with no result returned to the sender.
 */
namespace Framework
{
    public interface IMessageListener
    {
        void ReceiveMessage(CadMsg msg);
    }
}
