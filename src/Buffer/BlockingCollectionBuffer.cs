/*
 * Hands Page objects between threads through a queue bounded at 20: produce blocks while 20 pages
 * wait, consume blocks until one arrives, and completeAdding marks the end so that locked returns
 * true.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace TrackBack.Buffer
{
	public class BlockingCollectionBuffer : IBuffer
	{
		BlockingCollection<Page> pageQueue;
		int limit = 20;

		public BlockingCollectionBuffer()
		{
			if (limit <= 0)
			{
				pageQueue = new BlockingCollection<Page>();
			}
			else
			{
				pageQueue = new BlockingCollection<Page>(limit);
			}
		}

        public Page consume()
		{
			return pageQueue.Take();
		}
        public void produce(Page page)
		{
			pageQueue.Add(page);
		}

		public bool isEmpty()
		{
			return pageQueue.Count == 0;
		}

		public bool locked()
		{
			return pageQueue.IsAddingCompleted;
		}

		public void completeAdding()
		{
			pageQueue.CompleteAdding();
		}
	}

}
