/*
 * Wraps a MessageMedia SOAP service for sending single SMS messages, fetching replies and
 * confirming them. The constructor builds the service proxy and one authentication object that
 * each call reuses, so the credentials stay fixed for the instance. Each send builds a request
 * with one message and one recipient, in normal send mode and without delivery reports. The two
 * SendMessage overloads differ only in whether the validity period is passed in or fixed at 167.
 * Replies read with CheckReplies are acknowledged by passing their receipt ids to ConfirmReplies.
 */
using System.Collections.Generic;

using System.Runtime.CompilerServices;

namespace IxviVex
{
	public class MessageMedia_SoapClient
	{
		public MessageMedia.Soap.MessageMediaService mm_service;

		/// <summary>
		/// Built once in the constructor and passed as the first argument of every service call.
		/// </summary>
		public MessageMedia.Soap.AuthenticationType authentication;

		/// <summary>
		/// The service address comes from the setting IxviVex_PRINOLIO__MessageMedia_Soap_MessageMediaService. A proxy
		/// is used only when the default proxy settings are off and a proxy server is named.
		/// </summary>
		public MessageMedia_SoapClient(string username, string password, string proxyServer, int proxyPort, bool defaultProxySettings, string proxyUsername, string proxyPassword)
		{
			this.mm_service = new MessageMedia.Soap.MessageMediaService();
			this.authentication = new MessageMedia.Soap.AuthenticationType { userId = username, password = password };
			if (!defaultProxySettings && !string.IsNullOrEmpty(proxyServer))
			{
				System.Net.WebProxy proxy = new System.Net.WebProxy(proxyServer, proxyPort);
				// Credentials are attached only when a proxy user name is given. An empty name
				// leaves the proxy without credentials even if a password was passed.
				if (!string.IsNullOrEmpty(proxyUsername))
					proxy.Credentials = new System.Net.NetworkCredential(proxyUsername, proxyPassword);
				this.mm_service.Proxy = proxy;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageMedia.Soap.CheckUserResultType get_UserInfo() => this.mm_service.checkUser(this.authentication);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageMedia.Soap.SendMessagesResultType SendMessage(string from, string to, string message, uint messageId, byte validityperiod)
		{
			MessageMedia.Soap.MessageType messageType = new MessageMedia.Soap.MessageType();
			messageType.content = message;
			messageType.deliveryReport = false;
			messageType.format = MessageMedia.Soap.MessageFormatType.SMS;
			// The byte parameter limits the period to 0 through 255.
			messageType.validityPeriod = validityperiod;
			// Each request carries a single message, so its sequence number is 1.
			messageType.sequenceNumber = 1u;
			// With scheduledSpecified false, the serializer leaves out any scheduled time for the
			// message.
			messageType.scheduledSpecified = false;
			messageType.origin = from;
			MessageMedia.Soap.RecipientType[] recipients = new MessageMedia.Soap.RecipientType[1];
			recipients[0] = new MessageMedia.Soap.RecipientType
			{
				uid = messageId,
				Value = to
			};
			messageType.recipients = recipients;
			MessageMedia.Soap.MessageType[] messages = new MessageMedia.Soap.MessageType[] { messageType };
			MessageMedia.Soap.SendMessagesBodyType sendMessagesBodyType = new MessageMedia.Soap.SendMessagesBodyType();
			sendMessagesBodyType.messages = new MessageMedia.Soap.MessageListType();
			sendMessagesBodyType.messages.sendMode = MessageMedia.Soap.MessageSendModeType.normal;
			sendMessagesBodyType.messages.message = messages;
			return this.mm_service.sendMessages(this.authentication, sendMessagesBodyType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageMedia.Soap.SendMessagesResultType SendMessage(string from, string to, string message, uint messageId)
		{
			MessageMedia.Soap.MessageType messageType = new MessageMedia.Soap.MessageType();
			messageType.content = message;
			messageType.deliveryReport = false;
			messageType.format = MessageMedia.Soap.MessageFormatType.SMS;
			messageType.validityPeriod = 167;
			messageType.sequenceNumber = 1u;
			messageType.scheduledSpecified = false;
			messageType.origin = from;
			MessageMedia.Soap.RecipientType[] recipients = new MessageMedia.Soap.RecipientType[1];
			MessageMedia.Soap.RecipientType recipientType = new MessageMedia.Soap.RecipientType();
			recipientType.uid = messageId;
			recipientType.Value = to;
			recipients[0] = recipientType;
			messageType.recipients = recipients;
			MessageMedia.Soap.MessageType[] messages = new MessageMedia.Soap.MessageType[] { messageType };
			MessageMedia.Soap.SendMessagesBodyType sendMessagesBodyType = new MessageMedia.Soap.SendMessagesBodyType();
			sendMessagesBodyType.messages = new MessageMedia.Soap.MessageListType();
			sendMessagesBodyType.messages.sendMode = MessageMedia.Soap.MessageSendModeType.normal;
			sendMessagesBodyType.messages.message = messages;
			return this.mm_service.sendMessages(this.authentication, sendMessagesBodyType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageMedia.Soap.CheckRepliesResultType CheckReplies(uint maximumReplies)
		{
			MessageMedia.Soap.MessageMediaService messageMediaService = this.mm_service;
			MessageMedia.Soap.AuthenticationType authentication = this.authentication;
			MessageMedia.Soap.CheckRepliesBodyType checkRepliesBodyType = new MessageMedia.Soap.CheckRepliesBodyType();
			checkRepliesBodyType.maximumReplies = maximumReplies;
			// A maximum of 0 leaves maximumRepliesSpecified false, so no limit is written into the
			// request. For example, passing 10 sends a limit of 10, while passing 0 lets the
			// service use its own limit.
			checkRepliesBodyType.maximumRepliesSpecified = maximumReplies > 0u;
			return messageMediaService.checkReplies(authentication, checkRepliesBodyType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageMedia.Soap.ConfirmRepliesResultType ConfirmReplies(List<uint> listOfReceiptIds)
		{
			// The array is sized from Count and filled in list order, one confirm item per receipt
			// id. An empty list sends an empty replies array, duplicates pass through unchanged,
			// and a null list throws before any call is made.
			MessageMedia.Soap.ConfirmItemType[] array = new MessageMedia.Soap.ConfirmItemType[listOfReceiptIds.Count];
			int index = 0;
			foreach (uint receiptId in listOfReceiptIds)
			{
				array[index] = new MessageMedia.Soap.ConfirmItemType { receiptId = receiptId };
				index++;
			}
			MessageMedia.Soap.ConfirmRepliesBodyType confirmRepliesBodyType = new MessageMedia.Soap.ConfirmRepliesBodyType();
			confirmRepliesBodyType.replies = array;
			return this.mm_service.confirmReplies(this.authentication, confirmRepliesBodyType);
		}
	}
}
