/*
 * Thrown when a crawl algorithm has no page left to return.
 */
using System;

namespace TrackBack
{
    class EmptyCollectionException : Exception
    {
        public EmptyCollectionException() : base("Collection is empty")
        {}
    }
}
