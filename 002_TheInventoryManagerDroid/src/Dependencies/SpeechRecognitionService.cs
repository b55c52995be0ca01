using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Speech;
using Java.Util;
using TheInventoryManager.Droid.Dependencies;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using System.Threading;
using TheInventoryManager.Resource;
using Xamarin.Forms;

[assembly: Dependency(typeof(SpeechRecognitionService))]
namespace TheInventoryManager.Droid.Dependencies
{
    /// <summary>
    /// Speech Recognition Service 
    /// Used to recognition voice
    /// </summary>
    public class SpeechRecognitionService : ISpeechRecognition
        
    {
        /// <summary>
        /// The automatic event
        /// </summary>
        public static AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// The speech text
        /// </summary>
        public static string SpeechText;
        /// <summary>
        /// Voice Command
        /// </summary>
        internal const int VOICE = 10;

        /// <summary>
        /// Records speech input from the microphone or other audio source
        /// </summary>
        /// <remarks>
        /// <para>
        /// Permission.RecordAudio is required for doing speech recognition.
        /// </para>
        /// <para>
        /// After starting the recognition, this method must call the immediately, either with the results or error
        /// </para>
        /// </remarks>
        /// <returns>Returns a <see cref="T:System.Threading.Tasks.Task`1" /> with results. This task is completed after the user has said something and the results should be returned.</returns>
        public async Task<string> VoiceRecognize()
        {
            try
            {
                var voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                voiceIntent.PutExtra(RecognizerIntent.ExtraPrompt, "Speak now");
                // Both silence thresholds are 1.5 seconds, so a 1.5 s pause ends input.
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
                // Asks for at least 15 seconds of input; recognisers may ignore this hint.
                voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
                // Only the best match is requested, so SpeechText holds a single phrase.
                voiceIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
                voiceIntent.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);

                // Reset before starting so a timeout or cancel returns an empty string instead of
                // the previous result.
                SpeechText = "";

                // Clears any stale signal so the wait below blocks until this request's result.
                autoEvent.Reset();

                ((Android.App.Activity)Forms.Context).StartActivityForResult(voiceIntent, VOICE);

                // Waiting on a pool thread keeps the UI thread free for the recognizer activity to
                // report back.
                await Task.Run(() =>
                {
                    // Gives up after 2 minutes; the method then returns whatever SpeechText holds,
                    // usually empty.
                    autoEvent.WaitOne(new TimeSpan(0, 2, 0));
                });

                return SpeechText;

            }
            catch (Exception ex)
            {
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string strErrorMessage = ex.Message;
                // Failures yield an empty string, the same as no speech recognised.
                return "";
            }
        }

        /// <summary>
        /// Starts the listening session for speech to text.
        /// </summary>
        public void StartSpeechToText()
        {
        }

        /// <summary>
        /// Stops the listening session
        /// </summary>
        public void StopSpeechToText()
        {
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
