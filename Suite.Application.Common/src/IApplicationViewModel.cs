/*
 * Exposes the application's current AppMode as a read-only property.
 */
using Suite.Infrastructure.Enums;

namespace Suite.Application.Common {
	public interface IApplicationViewModel {
		AppMode AppMode { get; }

	}
}
