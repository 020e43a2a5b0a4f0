/*
 * Exposes seventeen ordinally named private ICommand properties and one private IView property on
 * the main window state, each reading and writing a single field with no other logic. The ordinal
 * in a property name does not follow the field it wraps: FirstCommand reads collapseAllCommand,
 * while SixthCommand reads openTerminalCommand. Because the setters only assign, storing a command
 * through one of these properties is the same as assigning the field directly, and nothing here
 * raises a change notification.
 */
using System.Windows.Input;

using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;

using GongSolutions.Wpf.DragDrop;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
   public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
   {
      /// <summary>
      /// Reads and writes collapseAllCommand, and a null set is stored as is, so code reading it
      /// back must expect null.
      /// </summary>
      private ICommand FirstCommand
      {
         get
         {
            // The local copy holds the same reference as the field, so getting has no side effect.
            var value = this.collapseAllCommand;
            return value;
         }
         set
         {
            // Replaces the stored command without raising any event, so listeners are not told of
            // the replacement.
            this.collapseAllCommand = value;
         }
      }

      /// <summary>
      /// Wraps pinCommand rather than a field named after its ordinal.
      /// </summary>
      private ICommand SecondCommand
      {
         get
         {
            var value = this.pinCommand;
            return value;
         }
         set
         {
            this.pinCommand = value;
         }
      }

      /// <summary>
      /// ThirdCommand, FourthCommand and FifthCommand each use a field that matches their own
      /// ordinal name, unlike SecondCommand.
      /// </summary>
      private ICommand ThirdCommand
      {
         get
         {
            var value = this.thirdCommand;
            return value;
         }
         set
         {
            this.thirdCommand = value;
         }
      }

      private ICommand FourthCommand
      {
         get
         {
            var value = this.fourthCommand;
            return value;
         }
         set
         {
            this.fourthCommand = value;
         }
      }

      private ICommand FifthCommand
      {
         get
         {
            var value = this.fifthCommand;
            return value;
         }
         set
         {
            this.fifthCommand = value;
         }
      }

      /// <summary>
      /// Wraps openTerminalCommand, and SeventhCommand after it wraps openLocationCommand.
      /// </summary>
      private ICommand SixthCommand
      {
         get
         {
            var value = this.openTerminalCommand;
            return value;
         }
         set
         {
            this.openTerminalCommand = value;
         }
      }

      private ICommand SeventhCommand
      {
         get
         {
            var value = this.openLocationCommand;
            return value;
         }
         set
         {
            this.openLocationCommand = value;
         }
      }

      private ICommand EighthCommand
      {
         get
         {
            var value = this.eighthCommand;
            return value;
         }
         set
         {
            this.eighthCommand = value;
         }
      }

      /// <summary>
      /// NinthCommand and TenthCommand wrap compressCommand and extractCommand respectively.
      /// </summary>
      private ICommand NinthCommand
      {
         get
         {
            var value = this.compressCommand;
            return value;
         }
         set
         {
            this.compressCommand = value;
         }
      }

      private ICommand TenthCommand
      {
         get
         {
            var value = this.extractCommand;
            return value;
         }
         set
         {
            this.extractCommand = value;
         }
      }

      private ICommand EleventhCommand
      {
         get
         {
            var value = this.eleventhCommand;
            return value;
         }
         set
         {
            this.eleventhCommand = value;
         }
      }

      /// <summary>
      /// Wraps decryptCommand, and ThirteenthCommand after it wraps lockCommand.
      /// </summary>
      private ICommand TwelfthCommand
      {
         get
         {
            var value = this.decryptCommand;
            return value;
         }
         set
         {
            this.decryptCommand = value;
         }
      }

      private ICommand ThirteenthCommand
      {
         get
         {
            var value = this.lockCommand;
            return value;
         }
         set
         {
            this.lockCommand = value;
         }
      }

      private ICommand FourteenthCommand
      {
         get
         {
            var value = this.fourteenthCommand;
            return value;
         }
         set
         {
            this.fourteenthCommand = value;
         }
      }

      private ICommand FifteenthCommand
      {
         get
         {
            var value = this.fifteenthCommand;
            return value;
         }
         set
         {
            this.fifteenthCommand = value;
         }
      }

      /// <summary>
      /// Wraps reloadCommand, and SeventeenthCommand after it wraps closePaneCommand.
      /// </summary>
      private ICommand SixteenthCommand
      {
         get
         {
            var value = this.reloadCommand;
            return value;
         }
         set
         {
            this.reloadCommand = value;
         }
      }

      private ICommand SeventeenthCommand
      {
         get
         {
            var value = this.closePaneCommand;
            return value;
         }
         set
         {
            this.closePaneCommand = value;
         }
      }

      /// <summary>
      /// Reads and writes the view field with the same pass-through get and set as the command
      /// properties, so a view set here is what any member reading view then sees.
      /// </summary>
      private IView View3
      {
         get
         {
            var value = this.view;
            return value;
         }
         set
         {
            this.view = value;
         }
      }
   }
}
