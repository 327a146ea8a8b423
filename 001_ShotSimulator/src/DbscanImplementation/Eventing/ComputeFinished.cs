/*
 * Event payload that carries the Guid of a finished computation.
 */
using System;

namespace DbscanImplementation.Eventing
{
    public class ComputeFinished
    {
        public Guid ComputeId { get; }

        public ComputeFinished(Guid computeId)
        {
            ComputeId = computeId;
        }
    }
}
