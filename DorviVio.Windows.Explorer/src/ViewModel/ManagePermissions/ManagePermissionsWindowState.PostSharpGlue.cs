/*
 * Wires a PostSharp NotifyPropertyChanged aspect into ManagePermissionsWindowState so that changes
 * to its fields and properties are reported through OnPropertyChanged, OnChildPropertyChanging and
 * OnChildPropertyChanged. InitializeAspects, or MemberwiseClone for copies, builds a fresh aspect
 * through InitializeAspectInstance, which registers location bindings for the tracked fields and
 * properties before starting the aspect. The Users and hasErrors accessors then read their backing
 * fields directly but send every write through the aspect's OnFieldSet. The aspect is held in one
 * field that is shared by all of these members, so it must be set up before any tracked setter
 * runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        #region INITS

        /// <summary>
        /// Entry point for aspect setup at construction time; it passes
        /// AspectInitializationReason.Constructor so the aspect can tell a new instance apart from
        /// a clone.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        protected virtual void InitializeAspects()
        {
            this.InitializeAspectInstance(AspectInitializationReason.Constructor);
        }

        /// <summary>
        /// Creates a new aspect for this instance from the shared aspect definition, then hooks it
        /// to this object's notification methods. Field and property bindings are kept in two
        /// separate collections, and both are filled before RuntimeInitializeInstance and
        /// InitializeAspectInstance start the aspect.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        private void InitializeAspectInstance(AspectInitializationReason reason)
        {
            // AdviceArgs(this) ties the new aspect to this instance, and the cast gives access to
            // the NotifyPropertyChangedAttribute members set below.
            changeNotificationAspect = (NotifyPropertyChangedAttribute)ManagePermissionsWindowStateAspects.NotifyPropertyChangedAspect.CreateInstance(new AdviceArgs(this));
            changeNotificationAspect.OnPropertyChangedMethod = new Action<string>(this.OnPropertyChanged);

            LocationBindingCollection propertyBindings = new LocationBindingCollection();
            changeNotificationAspect.PropertyLocationBindings = propertyBindings;
            // Child-change callbacks take a PropertyPath and a bool, so changes inside nested
            // objects can be forwarded as well as direct field writes.
            changeNotificationAspect.OnChildPropertyChangingMethod = new Action<PropertyPath, bool>(this.OnChildPropertyChanging);
            changeNotificationAspect.OnChildPropertyChangedMethod = new Action<PropertyPath, bool>(this.OnChildPropertyChanged);

            // Bindings added to fieldBindings are exposed as LocationBindings, while those added
            // to propertyBindings are exposed as PropertyLocationBindings. Adding a binding to the
            // wrong collection changes how the aspect classifies that member.
            LocationBindingCollection fieldBindings = new LocationBindingCollection();
            changeNotificationAspect.LocationBindings = fieldBindings;

            // Each binding is a shared singleton, so registration adds no per-instance binding
            // objects; only the collections themselves are created per instance.
            fieldBindings.Add(BooleanBinding2.singleton);
            fieldBindings.Add(Int32Binding3.singleton);
            fieldBindings.Add(BooleanBinding.singleton);
            fieldBindings.Add(CopyFromItemCollectionBinding.singleton);
            fieldBindings.Add(FolderItemBinding.singleton);
            fieldBindings.Add(BooleanBinding6.singleton);
            fieldBindings.Add(StorageAccessCollectionBinding.singleton);
            fieldBindings.Add(BooleanBinding5.singleton);
            fieldBindings.Add(BooleanBinding3.singleton);
            fieldBindings.Add(BooleanBinding4.singleton);
            propertyBindings.Add(FileExtensionsBinding.singleton);
            propertyBindings.Add(QuotaStrBinding.singleton);
            propertyBindings.Add(LoadedCommandBinding.singleton);
            propertyBindings.Add(WarningManageFolderApprovalRequestBinding.singleton);
            propertyBindings.Add(DocumentTagCategoriesBinding.singleton);
            fieldBindings.Add(Int32Binding.singleton);
            fieldBindings.Add(Int32Binding2.singleton);
            fieldBindings.Add(PermissionItemCollectionBinding.singleton);
            propertyBindings.Add(CapacityUsedStrBinding.singleton);
            fieldBindings.Add(Int64Binding.singleton);
            fieldBindings.Add(StorageAccessCollectionBinding2.singleton);
            fieldBindings.Add(BoolStateBinding08.singleton);
            fieldBindings.Add(BoolStateBinding09.singleton);
            fieldBindings.Add(BoolStateBinding07.singleton);
            fieldBindings.Add(BoolStateBinding05.singleton);
            fieldBindings.Add(BoolStateBinding06.singleton);
            fieldBindings.Add(LongStateBinding01.singleton);
            propertyBindings.Add(SelectPermissionsListBinding.singleton);
            fieldBindings.Add(BoolStateBinding11.singleton);
            fieldBindings.Add(BoolStateBinding10.singleton);
            fieldBindings.Add(StringStateBinding01.singleton);
            fieldBindings.Add(BoolStateBinding04.singleton);
            fieldBindings.Add(NullableInt32Binding.singleton);
            fieldBindings.Add(DateTimeBinding.singleton);
            fieldBindings.Add(NullableDateTimeBinding.singleton);
            fieldBindings.Add(BooleanBinding7.singleton);
            fieldBindings.Add(BooleanBinding8.singleton);
            fieldBindings.Add(BoolStateBinding02.singleton);
            fieldBindings.Add(BoolStateBinding03.singleton);
            fieldBindings.Add(BoolStateBinding01.singleton);
            fieldBindings.Add(DateTimeBinding2.singleton);
            fieldBindings.Add(BooleanBinding9.singleton);
            fieldBindings.Add(TextSlotBinding.singleton);
            fieldBindings.Add(TagCategoryItemsBinding.singleton);
            fieldBindings.Add(SecondCommandSlotBinding.singleton);
            fieldBindings.Add(FourthFlagBinding.singleton);
            fieldBindings.Add(FirstCommandSlotBinding.singleton);
            fieldBindings.Add(FifthCommandSlotBinding.singleton);
            fieldBindings.Add(SixthCommandSlotBinding.singleton);
            fieldBindings.Add(FourthCommandSlotBinding.singleton);
            fieldBindings.Add(FifthFlagBinding.singleton);
            fieldBindings.Add(ThirdCommandSlotBinding.singleton);
            fieldBindings.Add(ThirdFlagBinding.singleton);
            fieldBindings.Add(SingletonCommandBinding.singleton);
            fieldBindings.Add(AutoCompleteQueryBinding.singleton);
            fieldBindings.Add(CommandBinding.singleton);
            fieldBindings.Add(FlagLocationBinding.singleton);
            fieldBindings.Add(SecondFlagLocationBinding.singleton);
            fieldBindings.Add(FirstFlagBinding.singleton);
            fieldBindings.Add(SecondFlagBinding.singleton);
            fieldBindings.Add(HasErrorsBinding.singleton);
            fieldBindings.Add(GuidBinding.singleton);
            fieldBindings.Add(UserItemsBinding.singleton);
            propertyBindings.Add(EditRecipientCommandBinding.singleton);
            propertyBindings.Add(ResendEmailCommandBinding.singleton);
            propertyBindings.Add(ShowUsersForGroupCommandBinding.singleton);
            propertyBindings.Add(RecipientBinding.singleton);
            propertyBindings.Add(AutoCompleteSourceBinding.singleton);
            propertyBindings.Add(SelectExternalPermissionsListBinding.singleton);
            propertyBindings.Add(FolderBinding.singleton);
            propertyBindings.Add(MaxFileSizeStrBinding.singleton);
            propertyBindings.Add(PermissionsListBinding.singleton);
            propertyBindings.Add(CopyPermissionsFromListBinding.singleton);
            propertyBindings.Add(AutoCompleteQueryBinding2.singleton);
            propertyBindings.Add(StringManageWebEditHeaderTooltipBinding.singleton);
            propertyBindings.Add(ChangePermissionCommandBinding.singleton);
            fieldBindings.Add(RecipientLocationBinding.singleton);
            fieldBindings.Add(SeventhCommandSlotBinding.singleton);
            fieldBindings.Add(EighthCommandSlotBinding.singleton);
            propertyBindings.Add(UpdateRecipientCommandBinding.singleton);
            propertyBindings.Add(CancelRecipientCommandBinding.singleton);
            propertyBindings.Add(AddPermissionCommandBinding.singleton);
            propertyBindings.Add(CopyPermissionsFromCommandBinding.singleton);
            propertyBindings.Add(ApplyPermissionsCommandBinding.singleton);

            // Runs only after every binding and callback has been assigned. Starting the aspect
            // earlier would leave it without the locations and methods it needs to raise
            // notifications.
            changeNotificationAspect.RuntimeInitializeInstance();
            changeNotificationAspect.InitializeAspectInstance(reason);
        }
        #endregion


        #region FIELDS

        /// <summary>
        /// The getter reads userSearchResults without involving the aspect, so reading never raises
        /// a notification.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        ObservableCollection<UserItem> Users
        {
            get
            {
                return this.userSearchResults;
            }

            set
            {
                // The setter never assigns userSearchResults itself. It passes the value, this
                // instance, UsersBinding and a declaration identifier to OnFieldSet, which routes
                // the store through the aspect.
                changeNotificationAspect.OnFieldSet<ObservableCollection<UserItem>>(UsersBinding.singleton, this, value, new DeclarationIdentifier(-8165088306952994756L));
            }
        }

        /// <summary>
        /// Same pattern as Users: reads return hasErrorsFlag directly, and writes go through the
        /// aspect with HasErrorsBinding2.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        protected bool hasErrors
        {
            get
            {
                return this.hasErrorsFlag;
            }

            set
            {
                changeNotificationAspect.OnFieldSet<bool>(HasErrorsBinding2.singleton, this, value, new DeclarationIdentifier(-8165088306952994755L));
            }
        }
        #endregion


        #region CLONING

        /// <summary>
        /// base.MemberwiseClone copies every field, including the reference in
        /// changeNotificationAspect, so right after the copy the clone still points at the
        /// original's aspect. The order of the next steps depends on that.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        protected virtual object MemberwiseClone()
        {
            ManagePermissionsWindowState clone = (ManagePermissionsWindowState)base.MemberwiseClone();
            // Replaces the copied reference with a new aspect bound to the clone, using the Clone
            // reason. Skipping this would leave the clone's changes reported through the original
            // object.
            clone.InitializeAspectInstance(AspectInitializationReason.Clone);
            // Runs after re-initialization, so clone.changeNotificationAspect is already the new
            // aspect, and the original's aspect is passed as the source to copy state from.
            clone.changeNotificationAspect.OnCloned(changeNotificationAspect);
            return clone;
        }

        /// <summary>
        /// Forwards the end-of-construction signal to the aspect, so changeNotificationAspect must
        /// already be set by InitializeAspects before this is called.
        /// </summary>
        [DebuggerAspectGeneratedCode]
        protected virtual void OnInstanceConstructed()
        {
            changeNotificationAspect.OnInstanceConstructed();
        }
        #endregion


        #region OTHER MEMBERS

        /// <summary>
        /// NonSerialized keeps the aspect out of serialization, so InitializeAspects and
        /// MemberwiseClone are the only places shown that give it a value.
        /// </summary>
        [NonSerialized]
        private NotifyPropertyChangedAttribute changeNotificationAspect;
        /// <summary>
        /// Backing storage for the hasErrors accessor, which reads it directly.
        /// </summary>
        private bool hasErrorsFlag;
        /// <summary>
        /// Backing storage for the Users accessor, which returns it directly.
        /// </summary>
        private ObservableCollection<UserItem> userSearchResults;
        #endregion
    }
}
