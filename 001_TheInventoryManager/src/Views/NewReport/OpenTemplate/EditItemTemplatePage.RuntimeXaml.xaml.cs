/*
 * Builds this page's visual tree at runtime from its XAML, then connects each named element in the
 * markup to the page member of the same name so the code-behind can use it. __InitComponentRuntime
 * first loads the markup onto this instance, which creates the elements and registers their x:Name
 * values in the page's name scope. It then resolves each name with FindByName and stores the
 * result. The load must come before every lookup, and each string must match an x:Name in the
 * markup exactly.
 */
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup;
using TheInventoryManager.Views.Popup.ActionSheetMenu;
using TheInventoryManager.Views.Popup.Speak;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    public partial class EditItemTemplatePage : ContentPage, IDisposable
    {

        /// <summary>
        /// Parses the markup when it is called, without relying on compiled initialization code,
        /// and must run before any code reads these members, which stay null until then.
        /// </summary>
        void __InitComponentRuntime()
        {
            // Loading attaches the parsed element tree to this page and fills its name scope.
            // Every FindByName call below reads from that scope, so a lookup moved above this line
            // would find no element.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TheInventoryManager.Views.NewReport.OpenTemplate.EditItemTemplatePage));
            // FindByName casts the name-scope entry to the requested type. A name that is absent
            // from the markup yields null, and an element of a different type throws an
            // InvalidCastException, so each generic argument must match the element's type in the
            // markup.
            lblTitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTitle");
            btnDelete = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnDelete");
            btnCamera = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCamera");
            btnCameraGallary = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCameraGallary");
            btnSave = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnSave");
            grdNavigationBar = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdNavigationBar");
            lblTitlebarText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTitlebarText");
            // The names ending in 1 belong to separate elements, each resolved by its own lookup,
            // so renaming one in the markup affects only that lookup.
            btnDelete1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnDelete1");
            btnCamera1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCamera1");
            btnCameraGallary1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnCameraGallary1");
            btnSave1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "btnSave1");
            mainContent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "mainContent");
            lblTitleQuestion = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTitleQuestion");
            lblQuestionSubText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblQuestionSubText");
            btnInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnInfo");
            slContaints = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "slContaints");
            btnCreateIssueDraft = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnCreateIssueDraft");
            stkSelectAll = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stkSelectAll");
            imgCheckAll = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(this, "imgCheckAll");
            frmMovePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "frmMovePhoto");
            lblMovePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMovePhoto");
            // A gesture recognizer with an x:Name is registered in the same name scope as visual
            // elements, so it is found the same way.
            MovePhotoTap = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TapGestureRecognizer>(this, "MovePhotoTap");
            frmDeletePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "frmDeletePhoto");
            lblPhotoCount = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblPhotoCount");
            btnDeletePhoto = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TapGestureRecognizer>(this, "btnDeletePhoto");
            frmDeletePhoto1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "frmDeletePhoto1");
            lblPhotoCount1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblPhotoCount1");
            // The generic argument must be the same FlowListView class that the markup's namespace
            // mapping refers to, or the cast fails.
            flvItemPhotos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DLToolkit.Forms.Controls.FlowListView>(this, "flvItemPhotos");
            slNoImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "slNoImage");
            lblNoImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblNoImage");
            // The SkiaSharp canvas type is written with its full namespace because no using
            // directive for that namespace appears in this file.
            CaptureimageCanvas = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SkiaSharp.Views.Forms.SKCanvasView>(this, "CaptureimageCanvas");
            btnSaveItem = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnSaveItem");
            grdContent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdContent");
            // This is the last assignment, so an exception thrown by any earlier cast stops the
            // method before the loading member is set.
            loading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.WebView>(this, "loading");
        }
    }
}
