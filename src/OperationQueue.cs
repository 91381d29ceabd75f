/*
 * Runs keyed operations from a first-in, first-out queue, with at most a fixed number in flight,
 * and merges requests for the same key. Enqueue records the key, then Process starts queued keys
 * while slots are free and the queue is not paused. The subclass does the work in Process(K) and
 * must report back through FinishProcess, which frees the slot, runs OnDidProcess and the per-key
 * handlers, and then either starts more work or raises OnDidStop.
 */
using System.Collections.Generic;

public abstract class OperationQueue<K, V> {
	public delegate void OnDidProcessHandler(K k, V v);
	public delegate void OnDidStopHandler();
	public event OperationQueue<K,V>.OnDidStopHandler OnDidStop;
	public event OperationQueue<K,V>.OnDidProcessHandler OnDidProcess;

	public bool IsPaused {
		get { return _isPaused; }
		set {
			if (value != _isPaused) {
				_isPaused = value;
				if (!_isPaused) {
					Process();
				}
			}
		}
	}

	public bool IsRunning {
		get { return (_simultaneous > 0); }
	}

	protected int _simultaneous;
	protected int _maxSimultaneous;
	/// <summary>
	/// Holds every key that is queued or running, so a second Enqueue of a running key attaches its
	/// handler to that run instead of queuing the key again. The list is null when no handler was
	/// given.
	/// </summary>
	protected Dictionary<K, List<EnqueueOperation>> _keys;
	protected List<K> _queue;
	protected bool _isPaused;

	public OperationQueue(int maxSimultaneous, int capacity) {
		_simultaneous = 0;
		_maxSimultaneous = maxSimultaneous;
		_queue = new List<K>(capacity);
		_keys = new Dictionary<K, List<EnqueueOperation>>(capacity);
	}

	protected bool Contains(K k) {
		return _keys.ContainsKey(k);
	}

	protected EnqueueOperation EnqueueNew(K k, OnDidProcessHandler h) {
		List<EnqueueOperation> ops = null;
		EnqueueOperation op = null;

		if (h != null) {
			ops = new List<EnqueueOperation>(1);
			op = new EnqueueOperation(h);
			ops.Add(op);
		}

		_keys[k] = ops;
		_queue.Add (k);

		return op;
	}
	
	protected EnqueueOperation EnqueueExisting(K k, OnDidProcessHandler h) {
		EnqueueOperation op = null;

		if (h != null) {
			List<EnqueueOperation> ops = _keys[k];
			if (ops == null) {
				ops = new List<EnqueueOperation>(1);
				_keys[k] = ops;
			}
			op = new EnqueueOperation(h);
			ops.Add(op);
		}

		return op;
	}

	protected bool IsEmpty {
		get { return (_queue.Count == 0); }
	}

	public EnqueueOperation Enqueue(K k, OnDidProcessHandler h = null) {
		EnqueueOperation op;
		if (!Contains(k)) {
			op = EnqueueNew(k, h);
		} else {
			op = EnqueueExisting(k, h);
		}

		Process();

		return op;
	}

	protected void Process() {
		// Example: with a maximum of 2 and three keys queued, two start and the third waits until
		// a FinishProcess drops _simultaneous to 1.
		while (_simultaneous < _maxSimultaneous && !_isPaused && !IsEmpty) {
			Dequeue();
		}
	}

	protected void Dequeue() {
		K key = _queue[0];
		_queue.RemoveAt(0);
		_simultaneous++;

		Process(key);
	}

	protected abstract void Process(K k);

	protected void FinishProcess(K k, V v) {
		List<EnqueueOperation> ops = _keys[k];
		// The key leaves _keys before its handlers run, so a handler that enqueues the same key
		// starts a fresh run.
		_keys.Remove(k);

		_simultaneous--;

		ProcessHandlers(ops, k, v);

		if (_simultaneous == 0 && (_isPaused || IsEmpty)) {
			if (OnDidStop != null) {
				OnDidStop();
			}
		} else {
			Process();
		}
	}

	protected virtual uint ProcessHandlers(List<EnqueueOperation> ops, K k, V v) {
		uint count = 0;
		
		if (OnDidProcess != null) {
			count++;
			OnDidProcess(k, v);
		}

		if (ops != null) {
			foreach (EnqueueOperation op in ops) {
				if (op != null && op.handler != null) {
					count++;
					op.handler(k, v);
				}
			}
		}

		return count;
	}

	public class EnqueueOperation {
		public OnDidProcessHandler handler;

		public EnqueueOperation(OnDidProcessHandler handler) {
			this.handler = handler;
		}
	}
}
