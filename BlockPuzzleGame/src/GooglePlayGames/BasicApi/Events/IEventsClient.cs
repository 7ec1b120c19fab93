using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Defines an interface for interacting with the Play Games Events service.
    /// </summary>
    public interface IEventsClient 
    {
        /// <summary>
        /// Fetches all events defined for this game.
        /// </summary>
        /// <param name="source">Where to look for events.</param>
        /// <param name="callback">The callback to invoke when the operation has completed; this
        /// allows both success and failure values to be captured.</param>
        void FetchAllEvents(DataSource source,
            Action<ResponseStatus,List<IEvent>> callback);

        /// <summary>
        /// Fetches a specific event from the system.
        /// </summary>
        /// <param name="source">Where to look for events.</param>
        /// <param name="eventId">Event identifier to fetch.</param>
        /// <param name="callback">The callback to invoke when the operation has completed; this
        /// allows both success and failure values to be captured.</param>
        void FetchEvent(DataSource source, string eventId,
            Action<ResponseStatus,IEvent> callback);

        /// <summary>
        /// Increments the specified event by the specified amount.
        /// </summary>
        /// <param name="eventId">Event identifier to increment.</param>
        /// <param name="stepsToIncrement">Steps to increment the event by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
