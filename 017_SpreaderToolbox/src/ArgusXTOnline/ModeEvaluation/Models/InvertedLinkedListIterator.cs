/*
 * Enumerates a linked list backwards, from a given node toward the head, so starting at the last
 * node yields newest-to-oldest order.
 */
using System.Collections.Generic;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models
{
    public class InvertedLinkedListIterator<T> : IEnumerator<T>
    {
        readonly LinkedListNode<T> _startingNode;
        LinkedListNode<T> _currentNode;

        public InvertedLinkedListIterator(LinkedListNode<T> startingNode)
        {
            _startingNode = startingNode;
            _currentNode = null;
        }

        public T Current => _currentNode.Value;

        object System.Collections.IEnumerator.Current => Current;

        /// <summary>
        /// The first call positions on the starting node and returns false if it is null, as for an
        /// empty list's Last; later calls step to Previous until the head is passed. Current is
        /// only meaningful after MoveNext returned true.
        /// </summary>
        public bool MoveNext()
        {
            if (_currentNode == null)
            {
                _currentNode = _startingNode;
                return _currentNode != null;
            }
            
            if (_currentNode.Previous == null)
                return false;

            _currentNode = _currentNode.Previous;
            return true;
        }

        public void Reset()
        {
            _currentNode = null;
        }

        public void Dispose()
        {
        }
    }
}
