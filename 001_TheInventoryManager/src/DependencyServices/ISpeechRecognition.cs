/*
 * Contract for speech-to-text: one awaited recognition returning text, plus explicit start and
 * stop.
 */
using System.Threading.Tasks;

namespace TheInventoryManager.DependencyServices
{
    public interface ISpeechRecognition
    {
        Task<string> VoiceRecognize();
        void StartSpeechToText();
        void StopSpeechToText();
    }
}
