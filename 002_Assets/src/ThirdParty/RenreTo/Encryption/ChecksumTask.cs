/*
 * Checks each object's stored checksum in turn through the shared EncryptionManager and reports
 * one overall result to the callback, stopping at the first failure.
 */
using System.Collections.Generic;
using UnityEngine;
using RenreTo.Persistence;
using System;
using Fusion.Concurrency;
using RenreTo.Encryption;

public class ChecksumTask<T> : Work {
	private List<T> objects;
	private Action<bool> callback;

	public ChecksumTask(List<T> objects, Action<bool> callback) {
		this.objects = objects;
		this.callback = callback;
	}

	protected override void DoInternalWork() {
		// A null or empty list, or a missing callback, ends the work without calling the callback.
		if (this.objects == null || this.objects.Count == 0 || this.callback == null) {
			return;
		}

		foreach (T t in this.objects) {
			if (!EncryptionManager.Instance.Checksum(t)) {
				this.callback (false);
				return;
			}

			this.Sleep (100);
		}

		this.callback (true);
		return;
	}
}
