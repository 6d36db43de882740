/*
 * One step of a recording flow, sharing its context and reporting completion or cancellation by
 * event.
 */
using System;

namespace Prinera.Client.Flows
{
    public interface IRecordingFlowItem<T>
    {
        T RecordingContext { get; set; }

        void Activate();

        void DeActivate();

        void Cleanup();

        event EventHandler FlowItemCompleted;

        event EventHandler FlowItemCancelled;
    }
}
