/*
 * Wraps a bool whose setter raises OnUpdated on every assignment, even when the value is
 * unchanged; Dispose removes all subscribers, and converting a null instance yields false.
 */
using System;

namespace LetrzBackend {
	public class ManagedBool : IDisposable {
		public ManagedBool() { }

		public ManagedBool(bool value) {
			this.value = value;
		}

		public event ManagedBoolUpdatedDelegate OnUpdated;

		private bool value;
		public bool Value {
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

		public static implicit operator bool(ManagedBool b) {
			return (b != null && b.value);
		}

		public override string ToString() {
			return this.value.ToString();
		}
	}
}
