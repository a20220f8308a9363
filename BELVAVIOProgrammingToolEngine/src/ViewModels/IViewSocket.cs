/*
 * Contract for attaching a view, which is passed as a WeakReference rather than as a strong
 * reference.
 */
namespace SequenceTool.ViewModels {
	using System;

	public interface IViewSocket {
		void Plug(WeakReference view);
	}
}
