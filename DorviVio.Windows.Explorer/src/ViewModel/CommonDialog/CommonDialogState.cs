namespace DorviVio.Windows.Explorer.ViewModel.CommonDialog
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using GalsaRio.Common.Wpf.Commands;
    using GalsaRio.Common.Wpf.Utils;
    using DorviVio.Windows.Explorer.Interfaces;
    using PostSharp.Patterns.Model;
    using PropertyChanged;

    /// <summary>
    /// 来自标准窗体的对话框当前状态
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class CommonDialogState : ICancelableViewModel, ICloseableViewModel
    {
        #region 私有属性实现
        /// <summary>
        /// These are read from the application resources on each access, so the comparison uses
        /// whatever localized text is loaded at click time.
        /// </summary>
        private static string sStringOk
        {
            get { return Application.Current.Resources["StringOk"] as string; }
        }
        private static string sStringCancel
        {
            get { return Application.Current.Resources["StringCancel"] as string; }
        }
        private static string sStringYes
        {
            get { return Application.Current.Resources["StringYes"] as string; }
        }
        private static string sStringNo
        {
            get { return Application.Current.Resources["StringNo"] as string; }
        }
        #endregion

        #region 公共属性定义
        /// <summary>
        /// 关闭对话框标志
        /// </summary>
        public bool CloseTrigger { get; set; }

        /// <summary>
        /// 子窗体传来的View
        /// </summary>
        public IView View { get; private set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 是否显示【确定】按钮
        /// </summary>
        public bool IsOkVisible { get; private set; }

        /// <summary>
        /// 是否显示【取消】按钮
        /// </summary>
        public bool IsCancelVisible { get; private set; }

        /// <summary>
        /// 是否显示【是】按钮
        /// </summary>
        public bool IsYesVisible { get; private set; }

        /// <summary>
        /// 是否显示【否】按钮
        /// </summary>
        public bool IsNoVisible { get; private set; }

        /// <summary>
        /// 提示或警告图片
        /// </summary>
        public ImageSource Image { get; private set; } = INFO_IMG;

        /// <summary>
        /// 返回结果
        /// </summary>
        public MessageBoxResult Result { get; protected set; }

        /// <summary>
        /// 默认返回结果
        /// </summary>
        public MessageBoxResult DefaultResult { get; set; }

        /// <summary>
        /// 按钮命令
        /// </summary>
        public ICommand ButtonCommand { get; private set; }
        #endregion

        #region 公共方法定义

        /// <summary>
        /// 对话框是否可以取消
        /// </summary>
        public bool IsCanCancel()
        {
            // Every instance reports that it can be cancelled.
            return true;
        }

        #endregion

        #region 保护方法定义
        /// <summary>
        /// 标准对话框命令执行方法
        /// </summary>
        protected virtual void ButtonCommandHandler(object parameter)
        {
            var button = parameter as Button;
            if (button != null)
            {
                // OK is matched by either the button's Content or its Name. Cancel, Yes and No are
                // matched only by Content against the localized resource text, so their button
                // content must be exactly that string.
                if (button.Content.Equals(sStringOk) || sStringOk.Equals(button.Name))
                {
                    Result = MessageBoxResult.OK;
                }
                else if (button.Content.Equals(sStringCancel))
                {
                    Result = MessageBoxResult.Cancel;
                }
                else if (button.Content.Equals(sStringYes))
                {
                    Result = MessageBoxResult.Yes;
                }
                else if (button.Content.Equals(sStringNo))
                {
                    Result = MessageBoxResult.No;
                }
            }

            // The dialog closes on every invocation, even when the parameter is not a Button or
            // matches no text. In that case Result keeps whatever value it had before.
            CloseTrigger = true;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// These are expression-bodied, so every access builds a new ImageSource from a fresh
        /// bitmap rather than returning a shared instance.
        /// </summary>
        public static ImageSource INFO_IMG => BitmapUtil.ImageSourceFromBitmap(SystemIcons.Information.ToBitmap());
        public static ImageSource WARNING_IMG => BitmapUtil.ImageSourceFromBitmap(SystemIcons.Warning.ToBitmap());
        public static ImageSource ERROR_IMG => BitmapUtil.ImageSourceFromBitmap(SystemIcons.Error.ToBitmap());

        /// <summary>
        /// // Summary:
        /// // 2 A question mark appears in the message box. This icon is no longer recommended,
        /// // because it does not clearly represent a specific type of message and because
        /// // the phrasing of a message as a question could apply to any message type. In
        /// // addition, users can confuse the question mark symbol with a help information
        /// // symbol. Therefore, do not use this question mark symbol in your message boxes.
        /// // The system continues to support its inclusion only for backward compatibility.
        /// </summary>
        public static ImageSource ERROR_QUESTION => BitmapUtil.ImageSourceFromBitmap(SystemIcons.Question.ToBitmap());

        /// <summary>
        /// 构造函数
        /// 默认按钮不是什么时候都有【ok】
        /// </summary>
        /// <param name="buttons">按钮</param>
        /// <param name="image">提示或警告图片</param>
        /// <param name="defaultResult">默认返回按钮</param>
        public CommonDialogState(IView view, string title, string message, MessageBoxButton buttons, 
            MessageBoxImage image, [Optional]MessageBoxResult defaultResult)
        {
            View = view;

            Title = title;
            Message = message;

            // Because of [Optional], an omitted defaultResult arrives as
            // default(MessageBoxResult), which is None.
            DefaultResult = defaultResult;
            // For an OK-only dialog the caller's default is overridden, since OK is the only
            // button shown.
            if (buttons == MessageBoxButton.OK)
            {
                DefaultResult = MessageBoxResult.OK;
            }

            ButtonCommand = new DelegateCommand(ButtonCommandHandler);

            // Mapping: OK shows OK; OKCancel shows OK and Cancel; YesNo shows Yes and No;
            // YesNoCancel shows Yes, No and Cancel.
            IsOkVisible = (buttons == MessageBoxButton.OK || MessageBoxButton.OKCancel == buttons);
            IsCancelVisible = (MessageBoxButton.OKCancel == buttons || MessageBoxButton.YesNoCancel == buttons);
            IsYesVisible = (MessageBoxButton.YesNo == buttons || MessageBoxButton.YesNoCancel == buttons);
            // No is always shown exactly when Yes is.
            IsNoVisible = IsYesVisible;

            // Hand shares its value with Error and Stop, and Exclamation shares its value with
            // Warning, so those aliases land in the same branches. None, Asterisk and Information
            // fall through to the info icon.
            if (image == MessageBoxImage.Hand)
            {
                Image = ERROR_IMG;
            }
            else if (image == MessageBoxImage.Exclamation)
            {
                Image = WARNING_IMG;
            }
            else if (image == MessageBoxImage.Question)
            {
                Image = ERROR_QUESTION;
            }
            else
            {
                // The constructor always assigns Image here, so the INFO_IMG initializer on the
                // property is always replaced.
                Image = INFO_IMG;
            }
        }
        #endregion
    }
}
