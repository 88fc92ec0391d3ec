/*
 * Wraps an int and raises OnUpdated with the new value on every set, even when the value is
 * unchanged. Dispose drops all listeners, and converting a null ManagedInt to int gives -1.
 */
using System;

namespace LetrzBackend {
	public delegate void ManagedBoolUpdatedDelegate(bool value);
	public delegate void ManagedFloatDelegate(float value);
	public delegate void ManagedIntDelegate(int value);

	public class ManagedInt : IDisposable {
		public event ManagedIntDelegate OnUpdated;

		private int value;
		public int Value {
			get {
				return this.value;
			}

			set {
				this.value = value;

				if(this.OnUpdated != null) {
					this.OnUpdated(this.value);
				}
			}
		}

		public void Dispose() {
			this.OnUpdated = null;
		}

		public static implicit operator int(ManagedInt i) {
			return (i != null ? i.value : -1);
		}

		public override string ToString() {
			return this.value.ToString();
		}
	}
}
