/*
 * Event payload that carries the Guid of a started computation.
 */
using System;

namespace DbscanImplementation.Eventing
{
    public class ComputeStarted
    {
        public Guid ComputeId { get; }

        public ComputeStarted(Guid computeId)
        {
            ComputeId = computeId;
        }
    }
}
