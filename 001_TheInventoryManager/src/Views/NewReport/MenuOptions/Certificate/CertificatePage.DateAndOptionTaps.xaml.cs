/*
 * Handles taps on the certificate page: a radio-style option group, and clearing or opening the
 * gas, EICR and PAT certificate expiry dates. Tapping an option row sets its image to radioCheck
 * and every sibling row's image to radioUnCheck. Clearing a date nulls the picker and the matching
 * expiry field on mInvAdditionalQuestions. On UWP it also hides the picker and shows its frame,
 * and tapping that frame shows and focuses the picker again.
 */
using System;
using TheInventoryManager.Domain.Database;
using TheInventoryManager.Extention;
using TheInventoryManager.Helpers;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.MenuOptions.Certificate
{
    public partial class CertificatePage : ContentPage
    {
		//Select Answer

		private void Option_Tapped(object sender, EventArgs e)
		{
			try
			{
				// Only a tapped StackLayout is handled, and its parent must also be a StackLayout
				// that holds the whole option group; otherwise nothing changes.
				if (sender is StackLayout tappedOption)
				{
					if (tappedOption.Parent is StackLayout parentLayout)
                    {
						var totalOptions = parentLayout.Children.Count;
						for (int i = 0; i < totalOptions; i++)
						{
							if (parentLayout.Children[i] is StackLayout option)
							{
								if (option.Children.Count > 0)
								{
									// Each option row must have its Image as the first child;
									// siblings that are not StackLayouts, have no children, or
									// start with another view are skipped.
									if (option.Children[0] is Image image)
									{
										// For example, in a group of three rows, tapping the
										// second sets row two to radioCheck and rows one and three
										// to radioUnCheck.
										if (option.Equals(tappedOption))
										{
											image.Source = radioCheck;
										}
										else
										{
											image.Source = radioUnCheck;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		#region Clear Date

		private void ClearGasDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				dtGasExpiryDate.NullableDate = null;

				if (Device.RuntimePlatform == Device.Android)
				{
					dtGasExpiryDate.UpdateValue(dtGasExpiryDate);
				}

				// The model field is cleared only if mInvAdditionalQuestions exists, so clearing
				// the picker still works when it is null.
				if(mInvAdditionalQuestions != null)
                {
					if(mInvAdditionalQuestions.GasCertExpiryDate != null)
                    {
						mInvAdditionalQuestions.GasCertExpiryDate = null;
					}
				}

				// This is the reverse of frmGasCertiDate_Tapped, so on UWP the frame and the
				// picker are never visible together.
				if (Device.RuntimePlatform == Device.UWP)
				{
					frmGasCertiDate.IsVisible = true;
					dtGasExpiryDate.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Same steps as ClearGasDate_Tapped, using the EICR picker, model field and frame.
		/// </summary>
		private void ClearEICRDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				dtEICRExpiryDate.NullableDate = null;

				if (Device.RuntimePlatform == Device.Android)
				{
					dtEICRExpiryDate.UpdateValue(dtEICRExpiryDate);
				}

				if (mInvAdditionalQuestions != null)
				{
					if (mInvAdditionalQuestions.EICRCertExpiryDate != null)
					{
						mInvAdditionalQuestions.EICRCertExpiryDate = null;
					}
				}

				if (Device.RuntimePlatform == Device.UWP)
				{
					frmEICRCertiDate.IsVisible = true;
					dtEICRExpiryDate.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		/// <summary>
		/// Same steps as ClearGasDate_Tapped, using the PAT picker, model field and frame.
		/// </summary>
		private void ClearPATDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				dtPATExpiryDate.NullableDate = null;

				if (Device.RuntimePlatform == Device.Android)
				{
					dtPATExpiryDate.UpdateValue(dtPATExpiryDate);
				}


				if (mInvAdditionalQuestions != null)
				{
					if (mInvAdditionalQuestions.PATCertExpiryDate != null)
					{
						mInvAdditionalQuestions.PATCertExpiryDate = null;
					}
				}

				if (Device.RuntimePlatform == Device.UWP)
				{
					frmPATCertiDate.IsVisible = true;
					dtPATExpiryDate.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				Common.DisplayErrorMessage(ex.Message);
			}
		}

		#endregion

		#region Date Expity

		private void frmGasCertiDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				// Hides the frame and shows the picker, then focuses it so the date can be entered
				// at once.
				frmGasCertiDate.IsVisible = false;
				dtGasExpiryDate.IsVisible = true;
				dtGasExpiryDate.Focus();
			}
			catch (Exception ex)
			{
				// Exceptions here are caught but not shown to the user, unlike in the clear
				// handlers.
				string err = ex.Message;
			}
		}

		private void frmEICRCertiDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				frmEICRCertiDate.IsVisible = false;
				dtEICRExpiryDate.IsVisible = true;
				dtEICRExpiryDate.Focus();
			}
			catch (Exception ex)
			{
				string err = ex.Message;
			}
		}

		private void frmPATCertiDate_Tapped(object sender, EventArgs e)
		{
			try
			{
				frmPATCertiDate.IsVisible = false;
				dtPATExpiryDate.IsVisible = true;
				dtPATExpiryDate.Focus();
			}
			catch (Exception ex)
			{
				string err = ex.Message;
			}
		}

		#endregion
	}
}
