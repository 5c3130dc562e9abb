/*
 * Platform contract that speaks a given text aloud and returns nothing.
 */
namespace ApplicationInterfaces.DependencyServices
{
    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
