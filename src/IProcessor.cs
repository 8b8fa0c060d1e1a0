/*
 * Declares a contract whose implementers expose one parameterless, void Process operation.
 */
namespace App
{
    public interface IProcessor
    {
        void Process();
    }
}
