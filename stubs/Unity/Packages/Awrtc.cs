// Stand-in for the awrtc video-call package (Byn.Awrtc, Byn.Awrtc.Unity): the call network within
// one process, no media. Two calls that join one room name are connected: both are accepted,
// messages pass between them, and leaving ends the other's call. Events arrive on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Byn.Awrtc
{
    public enum CallEventType { CallAccepted, Message, CallEnded }

    public class CallEventArgs : EventArgs
    {
        public CallEventType Type;
    }

    public class MessageEventArgs : CallEventArgs
    {
        public string Content;
    }

    public class CallEndedEventArgs : CallEventArgs
    {
    }

    public delegate void CallEventHandler(object sender, CallEventArgs args);

    public interface ICall : IDisposable
    {
        event CallEventHandler CallEvent;
        void Join(string room);
        void Send(string message, bool reliable = true);
        void SetMute(bool mute);
        void SetVolume(double volume);
    }

    internal class LocalCall : ICall
    {
        static readonly Dictionary<string, List<LocalCall>> rooms = new Dictionary<string, List<LocalCall>>();

        string room;
        bool disposed;

        public event CallEventHandler CallEvent;

        public void Join(string room)
        {
            this.room = room;
            if (!rooms.TryGetValue(room, out List<LocalCall> calls))
                rooms[room] = calls = new List<LocalCall>();
            calls.Add(this);
            if (calls.Count == 2)
            {
                foreach (LocalCall call in calls)
                    call.Raise(new CallEventArgs { Type = CallEventType.CallAccepted });
            }
        }

        public void Send(string message, bool reliable = true)
        {
            foreach (LocalCall other in Others())
                other.Raise(new MessageEventArgs { Type = CallEventType.Message, Content = message });
        }

        /// <summary>
        /// No media: there is no sound to mute.
        /// </summary>
        public void SetMute(bool mute)
        {
        }

        /// <summary>
        /// No media: there is no sound to set the volume of.
        /// </summary>
        public void SetVolume(double volume)
        {
        }

        /// <summary>
        /// Leaves the room; the other call there gets CallEnded.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            foreach (LocalCall other in Others())
                other.Raise(new CallEndedEventArgs { Type = CallEventType.CallEnded });
            if (room != null)
                rooms[room].Remove(this);
        }

        List<LocalCall> Others()
        {
            if (room == null)
                return new List<LocalCall>();
            return rooms[room].FindAll(call => call != this);
        }

        void Raise(CallEventArgs args)
        {
            Host.Post(() =>
            {
                if (!disposed)
                    CallEvent?.Invoke(this, args);
            });
        }
    }
}

namespace Byn.Awrtc.Unity
{
    public class UnityCallFactory
    {
        public static UnityCallFactory Instance { get; } = new UnityCallFactory();

        bool loudspeaker;

        public ICall Create()
        {
            return new LocalCall();
        }

        public void SetLoudspeakerStatus(bool state)
        {
            loudspeaker = state;
        }

        public bool GetLoudspeakerStatus()
        {
            return loudspeaker;
        }
    }
}
