namespace Filtering
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// Base Node Class.
	/// </summary>
	public class Node
	{
		/// <summary>
		/// Node Entry Size.
		/// </summary>
		private short entrySize;

		/// <summary>
		/// Node Entry List.
		/// </summary>
		private Entry[] entryList = null;

		/// <summary>
		/// Node Bucket List.
		/// </summary>
		private short[] bucketList = null;

		/// <summary>
		/// Get Key.
		/// </summary>
		private char key;

		/// <summary>
		/// Get Parent Node.
		/// </summary>
		private Node parent = null;

		/// <summary>
		/// Get character of node.
		/// </summary>
		public char Key { get { return this.key; } }

		/// <summary>
		/// Get Parent Node
		/// </summary>
		public Node Parent { get { return this.parent; } }

		/// <summary>
		/// Failure link node.
		/// </summary>
		public Node Failure;

		/// <summary>
		/// Node Finish flag.
		/// </summary>
		public bool IsFinished;

		/// <summary>
		/// Length of the longest banned word ending at this node, or 0 when none ends here.
		/// </summary>
		internal int WordLength;

		/// <summary>
		/// Get child node of current node.
		/// </summary>
		/// <param name="_key"> child key character. </param>
		/// <returns>node child character input. </returns>
		public Node GetNode(char _key)
		{
			// Keys are stored lower-cased, so lookups ignore case for letters that char.ToLower
			// maps.
			_key = char.ToLower(_key);

			// O(1) 시간 내로 처리 가능하도록 기존의 List 구조에서 Hash List 로 변경.
			if (this.entrySize != 0)
			{
				// bucketList holds the head index of each chain, and -1 ends a chain; the modulus
				// uses entrySize, the same value AddNode hashes with.
				short cursor = this.bucketList[_key % this.entrySize];

				while (cursor >= 0)
				{
					if (this.entryList[cursor].Key == _key)
						return this.entryList[cursor].Value;

					cursor = this.entryList[cursor].Next;
				}
			}
			return null;
		}

		/// <summary>
		/// Callers must check GetNode first, because a duplicate key would add a second entry that
		/// lookups never reach.
		/// </summary>
		public Node AddNode(char _key)
        {
            _key = char.ToLower(_key);

            Node node = new Node();
            node.key = _key;
            node.parent = this;

            // O(1) 시간 내로 처리 가능하도록 기존의 List 구조에서 Hash List 로 변경.
            this.entrySize++;

            if (this.entryList == null)
            {
                this.entryList = new Entry[1];
                this.bucketList = new short[1];
            }
            else if (this.entrySize > this.entryList.Length)
            {
                // Capacity doubles (1, 2, 4, ...) so the entry count never exceeds the array
                // length.
                Array.Resize(ref this.entryList, this.entryList.Length * 2);
                Array.Resize(ref this.bucketList, this.bucketList.Length * 2);
            }

            // Every add rebuilds all chains, because the bucket for each key depends on entrySize.
            // With 3 entries, 'a' (97) goes to bucket 1.
            for (int i = 0; i < this.entrySize; i++)
            {
                this.bucketList[i] = -1;
            }

            this.entryList[this.entrySize - 1].Key = _key;
            this.entryList[this.entrySize - 1].Value = node;

            for (short i = 0; i < this.entrySize; i++)
            {
                int hashVal = this.entryList[i].Key % this.entrySize;

                this.entryList[i].Next = this.bucketList[hashVal];
                this.bucketList[hashVal] = i;
            }
            return node;
		}

		public void EnqueueEntityList(Queue<Node> _queue)
		{
			for (int i = 0; i < this.entrySize; i++)
				_queue.Enqueue(this.entryList[i].Value);
		}

		public override string ToString()
		{
			return this.key.ToString();
		}


	}

	/// <summary>
	/// Trie Class.
	/// </summary>
	public class Trie
	{
		/// <summary>
		/// Initialize Node member field.
		/// </summary>
		private Node root;

		/// <summary>
		/// Initialize Trie class.
		/// </summary>
		public Trie()
		{
			this.root = new Node();
		}

		/// <summary>
		/// Add word to Node.
		/// </summary>
		/// <param name="_word">word value to add</param>
		public void AddWord(string _word)
		{
			if (string.IsNullOrEmpty(_word))
				return;

			Node node = this.root;
			int cursor = 0, length = _word.Length;

			while (cursor < length)
			{
				// Walks down the existing path and creates only the missing nodes, so words with a
				// shared prefix share nodes.
				node = node.GetNode(_word[cursor]) ?? node.AddNode(_word[cursor]);
				cursor++;
			}
            node.IsFinished = true;
            node.WordLength = length;
        }

        /// <summary>
        /// Update Failure Hyper-path.
        /// </summary>
        public void UpdateFailure()
		{
			// Breadth-first order is needed because a node's failure link depends on its parent's
			// link being set already.
			Queue<Node> queue = new Queue<Node>(4096);

			//루트의 Failure는 자기자신
			this.root.Failure = this.root;
            
            queue.Enqueue(this.root);

			while (queue.Count > 0)
			{
				Node node = queue.Dequeue();
				node.EnqueueEntityList(queue);

				if (node != this.root)
				{
					Node subNode = node.Parent.Failure;
					char nodeKey = node.Key;
					// Follows failure links until some ancestor state can take this character,
					// stopping at the root.
					while (subNode.GetNode(nodeKey) == null && subNode != this.root)
						subNode = subNode.Failure;

					subNode = subNode.GetNode(nodeKey);

					//subNode == null 이거나 자기 자신일 때
					if (subNode == null || subNode == node)
						subNode = this.root;

					node.Failure = subNode;
					// A node inherits the finish flag when its failure target ends a word, so
					// words inside other words are still found.
					if (node.IsFinished == false)
					{
						node.IsFinished = subNode.IsFinished;
						node.WordLength = subNode.WordLength;
					}
				}
			}
        }

		/// <summary>
		/// 문자열 포함여부를 검색한다.
		/// </summary>
		/// <param name="_text">텍스트.</param>
		/// <returns>일치 여부.</returns>
		public bool Contains(string _text)
		{
			// Throws on null text; AddWord and UpdateFailure must run first or the failure links
			// are null.
			Node node = this.root, current;
			int cursor = 0, length = _text.Length;

			while (cursor < length)
			{
				current = node.GetNode(_text[cursor]);

				// On a miss at the root the cursor moves on; elsewhere the same character is
				// retried after following the failure link.
				if (current == null)
				{
					if (node == this.root)
						cursor++;
					else
						node = node.Failure;
				}
				else if (current.IsFinished)
				{
					return true;
				}
				else
				{
					cursor++;
					node = current;
				}
			}

			return false;
		}

		/// <summary>
		/// 문장에서 금칙어를 치환한다.
		/// </summary>
		/// <param name="_text">텍스트.</param>
		/// <returns>금칙어가 필터된 텍스트.</returns>
		public string Filter0(string _text)
		{
			Node node = this.root;
			int length = _text.Length;

			StringBuilder builder = new StringBuilder(_text);

			// Start index of the current match run; it resets to -1 on any miss. A masked span
			// starts where the matched banned word begins.
			int lastFinishedIndex = -1;

			int i = 0;

			while (i < length)
			{
				Node current = node.GetNode(_text[i]);

				if (current == null)
				{
					lastFinishedIndex = -1;

					if (node == this.root)
						i++;
					else
						node = node.Failure;
				}
				else
				{
					// 찾았는데 finish가 아니라도 이 부분에 올라온 index가 첫번째인경우에는 마지막 부분으로 처리해야함.
					if (lastFinishedIndex < 0)
					{
						lastFinishedIndex = i;
					}

					if (current.IsFinished)
					{
						// Masks from the banned word's start through i, so with "bad" banned, "xbad"
						// becomes "x***".
						for (int cursor = i - current.WordLength + 1; cursor <= i; cursor++)
							builder[cursor] = '*';
					}

					i++;
					node = current;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// 문장에서 금칙어( 단어 앞뒤가 공백일때)를 치환한다.
		/// </summary>
		/// <param name="_text">원본 텍스트.</param>
		/// <returns>실제 금칙어가 필터된 텍스트.</returns>
		public string Filter1(string _text)
		{
			Node node = this.root;
			int length = _text.Length;

			// Marks each character to remove first, so the later replacements do not shift the
			// indexes still being tested.
			byte[] deletedArray = new byte[length];
			int lastFinishedIndex = -1;

			// 필터할 부분을 deletedArray에 표시
			int i = 0;
			while (i < length)
			{
				Node current = node.GetNode( _text[i]);

				if (current == null)
				{
					lastFinishedIndex = -1;

					if (node == this.root)
						i++;
					else
						node = node.Failure;
				}
				else
				{
					// 찾았는데 finish가 아니라도 이 부분에 올라온 index가 첫번째인경우에는 마지막 부분으로 처리해야함.
					if (lastFinishedIndex < 0)
						lastFinishedIndex = i;

					if (current.IsFinished)
					{
						int wordStart = i - current.WordLength + 1;
						int beforeIndex = wordStart - 1;
						int afterIndex = i + 1;

						// Only whole words count: a match is masked only when it is bounded by
						// whitespace or by the ends of the text.
						bool sideEmpty = ((beforeIndex < 0 || char.IsWhiteSpace(_text[beforeIndex])) &&
							(afterIndex >= _text.Length || char.IsWhiteSpace(_text[afterIndex])));
						if (sideEmpty)
						{
							for (int cursor = wordStart; cursor <= i; cursor++)
								deletedArray[cursor] = 1;
						}
					}

					i++;
					node = current;
				}
			}

			StringBuilder builder = new StringBuilder(_text);

			// 끝에서 부터 deletedArray[i] 가 1인 구간을 삭제하고 *로 치환한다.
			for (i = deletedArray.Length - 1; i >= 0; i--)
			{
				if (deletedArray[i] > 0)
				{
					int removeStart = i;
					int removeEnd = i;

					for (int j = removeStart - 1; j >= 0 && deletedArray[j] > 0; j--)
					{
						removeStart = j;
					}
					builder.Remove(removeStart, removeEnd - removeStart + 1);
					// Every marked run becomes exactly "***" whatever its length, so the output
					// length can differ from the input.
					builder.Insert(removeStart, "***");

					// The loop's i-- then moves on to the character before the run.
					i = removeStart;
				}
			}

			return builder.ToString();
		}
	}
}
