/*
 * Message whose only content is a callback taking LoginFeaturesChangedMessage, set once at
 * construction; nothing here checks whether the callback is null.
 */
using DorviVio.Windows.Common.Model;
using System;

namespace DorviVio.Windows.Common.Messages
{
    public class GetLoginFeaturesMessage
    {
        public Action<LoginFeaturesChangedMessage> LoginFeaturesChangedMessageHandler { get; private set; }

        public GetLoginFeaturesMessage(Action<LoginFeaturesChangedMessage> loginFeaturesChangedMessageHandler)
        {
            LoginFeaturesChangedMessageHandler = loginFeaturesChangedMessageHandler;
        }
    }
}
