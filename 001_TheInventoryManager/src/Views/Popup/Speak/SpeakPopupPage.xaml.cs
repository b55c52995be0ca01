/*
 * Shows a speech-to-text popup. When it appears, it starts recognition through the platform
 * ISpeechRecognition service and appends each "STT" message to lblSpeakText, while a repeating
 * timer pulses the microphone image. Closing from the label or the stop button halts recognition,
 * closes the popup and raises isRefresh; the stop button passes the collected text as the sender.
 * The timerGeneration counter ties each timer to one appearance so that older timers end.
 */
using Rg.Plugins.Popup.Pages;
using System;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Speak {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakPopupPage : PopupPage, IDisposable {
        public event EventHandler isRefresh;

        /// <summary>
        /// Bumped on every appearance and disappearance; a timer keeps running only while the value
        /// it captured is still current.
        /// </summary>
        private int timerGeneration;

        #region Constructor

        public SpeakPopupPage() {
            InitializeComponent();
        }

		#endregion Constructor

		#region - Base methods -

		protected override void OnAppearing() {
			try {
				base.OnAppearing();

				// Each pulse takes 500 ms up and 500 ms back, so a one-second interval keeps the
				// icon pulsing without gaps; the timer repeats until the page disappears or appears again.
				int generation = ++timerGeneration;
				Device.StartTimer(TimeSpan.FromSeconds(1.0), () => {
					// Returning false ends this timer. For example, appearing sets 1 and
					// disappearing sets 2, so the timer holding 1 stops on its next tick.
					if (generation != timerGeneration) {
						return false;
					}
					Annimate();

					return true;
				});

				DependencyService.Get<ISpeechRecognition>().StartSpeechToText();

				MessagingCenter.Subscribe<ISpeechRecognition, string>(this, "STT", (sender, args) => {
					// Successive results build a multi-line transcript: "add" then "two" gives
					// "add\ntwo".
					if (!string.IsNullOrEmpty(lblSpeakText.Text)) {
						lblSpeakText.Text += "\n" + args;
					} else {
						lblSpeakText.Text = args;
					}
				});
			} catch (Exception e) {
                // The full exception goes to the log file; the user sees only its message.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
			}
		}

        protected override void OnDisappearing() {
            timerGeneration++;
            base.OnDisappearing();
        }

        public async void Annimate() {
            try {
                await imgSpeak.ScaleTo(1.1, 500, Easing.Linear);
                await imgSpeak.ScaleTo(1, 500, Easing.SinInOut);
            } catch (Exception e) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }

        protected override bool OnBackgroundClicked() {
            // Return false if you don't want to close this popup when background is clicked
            return false;
        }

        /// <summary>
        /// Called when the Popup back button is pressed.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return base.OnBackButtonPressed();
        }

		public async void AnnimationIn() {
            try {
                // A zero duration snaps the content to scale 0 before it bounces to full size over
                // 500 ms.
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            } catch (Exception e) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + e.ToString());
                Common.DisplayErrorMessage(e.Message);
            }
        }
        #endregion Base methods

        #region Event handlers

		void lblClosePopup_Tapped(object sender, EventArgs e) {
			try {
                // Recognition stops before the popup closes, so no further results reach the
                // label.
                DependencyService.Get<ISpeechRecognition>().StopSpeechToText();
				PopupService.ClosePopup();
				// Here the sender is the page itself, so handlers receive no transcript.
				isRefresh.Invoke(this, EventArgs.Empty);
			} catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
			}
		}

		void btnStopRecording_Clicked(object sender, EventArgs e) {
            try {
                DependencyService.Get<ISpeechRecognition>().StopSpeechToText();
				PopupService.ClosePopup();
				// The transcript travels as the event sender, not in the event args.
				isRefresh.Invoke(lblSpeakText.Text, EventArgs.Empty);
            } catch (Exception ex) {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
		}

		public void StartRecording() {
			DependencyService.Get<ISpeechRecognition>().StartSpeechToText();
		}

        #endregion Event handlers

        public void Dispose() {
            // Forces a blocking collection of every generation.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

	}

}
