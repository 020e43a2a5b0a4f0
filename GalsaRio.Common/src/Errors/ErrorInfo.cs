/*
 * Error details shown to the user, and their conversion into a balloon notification.
 */
using System;

namespace GalsaRio.Common.Errors
{
    public class BalloonInfo
    {
        public int Delay { get; set; }
        public string? Title { get; set; }
        public string? Message { get; set; }
        public BalloonIcon Icon {  get; set; }
        public ErrorInfo? Error { get; set; }
    } 

    public class ErrorInfo
    {       
        public string? Message { get; set; }
        public DateTime When { get; set; }
        public int Count { get; set; }
        public bool IsCritical { get; set; }
        public bool IsConflict { get; set; }
        public bool IsShowSettings { get; set; }
        public bool IsWarning { get; set; }
        public bool IsAdUnavailable { get; set; }

        /// <summary>
        /// The icon follows severity: IsCritical gives Error, otherwise IsConflict or IsWarning
        /// gives Warning, and anything else gives Info. Delay is 10000, and the balloon keeps a
        /// reference to this error.
        /// </summary>
        public BalloonInfo ToBalloonInfo() => new BalloonInfo
        {
            Delay = 10000,
            Title = "Synchronization error",
            Message = FormatErrorMessage(),
            Icon = IsCritical ? BalloonIcon.Error : ( IsConflict || IsWarning ? BalloonIcon.Warning : BalloonIcon.Info),
            Error = this,
        };

        /// <summary>
        /// The count suffix appears only above 1; for example, Count 3 adds " (3)" after the When
        /// and Message text. When is formatted with the current culture.
        /// </summary>
        public string FormatErrorMessage() => $"{When}: {Message}" + (Count > 1 ? $" ({Count})" : "");        
    }
}
