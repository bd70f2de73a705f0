/*
 * Messages are passed between threads through one shared queue. Producers call addMessage on
 * MessageQuque.Instance, which wraps the text and a type in a Message, and a consumer calls
 * popMessage to take them out oldest first. Both calls lock the same object, so the queue can be
 * reached from many threads.
 */
using System;
using System.Collections;
using System.Threading;

namespace Landeria.CommonLib.Common
{
    public class Message
    {
        public enum MessageType
        {
            None = 0,
            Error = 1,
            Exception = 2,
            Log = 3,
            Tip = 4
        }

        MessageType _Type;
        string _Text = "";

        public Message()
        {
            Type = MessageType.None;
        }

        public Message(string text, MessageType type)
        {
            Text = text;
            Type = type;
        }

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public MessageType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public void Add(MessageType type, string text)
        {
            Type = type;
            Text = text;
        }
    }

    public class MessageQuque
    {
        public static MessageQuque Instance 
        {
            get 
            {
                return Nested.instance;
            } 
        }

        /// <summary>
        /// The static constructor runs on the first read of Instance, so the single queue is
        /// created lazily and only once.
        /// </summary>
        private class Nested
        {
            internal static readonly MessageQuque instance;

            static Nested()
            {
                instance = new MessageQuque();
            }
        }

        Queue _listMessage = new Queue();
        object _lockMessage = new object();

        public void addMessage(string strMessage, Message.MessageType type)
        {
            Message msg = new Message(strMessage, type);

            Monitor.Enter(_lockMessage);
            // When the queue already holds 101 messages, the oldest is dropped first, so it never
            // holds more than 101.
            if (_listMessage.Count > 100)
            {
                _listMessage.Dequeue();
            }
            _listMessage.Enqueue(msg);
            Monitor.Exit(_lockMessage);
        }

        public Message popMessage()
        {
            // An empty queue gives back this default Message, with Type None and empty Text,
            // rather than null, so Type None signals that nothing was waiting.
            Message msgMessage = new Message();

            Monitor.Enter(_lockMessage);
            if (_listMessage.Count > 0)
            {
                msgMessage = (Message)_listMessage.Dequeue();
            }
            Monitor.Exit(_lockMessage);
            return msgMessage;
        }
    }
}
