/*
 * Wraps a float whose setter raises OnUpdated on every assignment, even an unchanged one; Dispose
 * removes all subscribers, and converting a null instance yields -1 rather than zero.
 */
using System;

namespace LetrzBackend {
	public class ManagedFloat : IDisposable {
		public ManagedFloat() { }

		public ManagedFloat(float value) {
			this.value = value;
		}

		public event ManagedFloatDelegate OnUpdated;

		private float value;
		public float Value {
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

		public static implicit operator float(ManagedFloat f) {
			return (f != null ? f.value : -1);
		}

		public override string ToString() {
			return this.value.ToString();
		}
	}
}
