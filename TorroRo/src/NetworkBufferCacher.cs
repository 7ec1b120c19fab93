/*
 * Pools fixed-size byte arrays. Handed-out buffers sit before m_bufferIndex in the list and free
 * ones from it onward, so taking a buffer advances the index and returning one swaps it to the
 * boundary. The single-size constructor grows the pool by DefaultBufferCount buffers when it runs
 * dry. The fixed-count constructor instead polls for up to MaxWaitBufferTime ms for a return
 * before failing.
 */
namespace TorroRo {
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using WelmeTix;

	/// <summary>
	/// Provide byte buffers.
	/// Thread safe.
	/// </summary>
	public class NetworkBufferCacher {
		const int DefaultBufferCount = 10;
		const int MaxWaitBufferTime = 500;

		readonly List<byte[]> m_buffers;
		int m_bufferIndex = 0;

		public NetworkBufferCacher(int bufferSize)
			: this(DefaultBufferCount, bufferSize, true) {
		}

		public NetworkBufferCacher(int buffersCount, int bufferSize)
			: this(buffersCount, bufferSize, false) {
		}

		/// <param name="isAllowBufferAllocation">if true BufferCacher allow to allocate buffers</param>
		NetworkBufferCacher(int buffersCount, int bufferSize, bool isAllowBufferAllocation) {
			BufferSize = bufferSize;
			IsAllowBufferAllocation = isAllowBufferAllocation;
			m_buffers = new List<byte[]>(buffersCount);
			for (int bi = 0; bi < buffersCount; bi++) {
				m_buffers.Add(new byte[BufferSize]);
			}
		}

		public bool IsAllowBufferAllocation {
			get;
			private set;
		}

		public int BufferSize {
			get;
			private set;
		}

		public byte[] GetBuffer() {
			lock (m_buffers) {
				if (m_bufferIndex < m_buffers.Count) {
					return m_buffers[m_bufferIndex++];
				}
				if (IsAllowBufferAllocation) {
					for (int bi = 0; bi < DefaultBufferCount; bi++) {
						m_buffers.Add(new byte[BufferSize]);
					}
					return m_buffers[m_bufferIndex++];
				}
			}

			// Reached only when the pool is empty and growth is disabled.
			DateTime endWaitTime = DateTimeEx.UtcNow.AddMilliseconds(MaxWaitBufferTime);

			do {
				Thread.Sleep(1);
				lock (m_buffers) {
					if (m_bufferIndex < m_buffers.Count)
						return m_buffers[m_bufferIndex++];
				}
			} while (DateTimeEx.UtcNow < endWaitTime);

			Assert.Throw("All buffers buisy");
			return null;
		}

		public void ReturnBuffer(byte[] buffer) {
			lock (m_buffers) {
				int index = m_buffers.IndexOf(buffer);
				Assert.TestStrong(index != -1, "Return unknown buffer");
				// Example: with A, B, C handed out (index 3), returning A drops the index to 2 and
				// swaps A with C, leaving C, B, A so A is the next free buffer.
				--m_bufferIndex;
				if (index == m_bufferIndex)
					return;

				m_buffers[index] = m_buffers[m_bufferIndex];
				m_buffers[m_bufferIndex] = buffer;
			}
		}
	}
}
