/*
 * Holds the state of a reject-share dialog: comment text and its watermark, plus OK and cancel
 * flags that a bound view can watch; the reject command only raises the OK flag.
 */
using System.Windows.Input;
using DorviVio.Windows.Explorer.Interfaces;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;
 
namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
 
[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class RejectShareWindowState : ICancelableViewModel
{
   private static Logger Logger;
 
   public string Comments { get; set; }
   public string CommentsWatemark { get; set; }
 
   public bool OkTrigger { get; set; }
   public bool CancelTrigger { get; set; }
  
   public ICommand RejectShareCommand { get; private set; }
   public IView View { get; private set; }
 
   public RejectShareWindowState(IView view, string commentsWatemark)
   {
      View = view;
      CommentsWatemark = commentsWatemark;
      // The parameter is ignored, and nothing here resets OkTrigger, so it stays true after the
      // first invocation.
      RejectShareCommand = new DelegateCommand(_ =>
      {
         OkTrigger = true;
      });
   }
 
   static RejectShareWindowState()
   {
      Logger = LogManager.GetCurrentClassLogger();
   }
 
   /// <summary>
   /// Cancelling is permitted in every state.
   /// </summary>
   public bool IsCanCancel()
   {
      return true;
   }
}
