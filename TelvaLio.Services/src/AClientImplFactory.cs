using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Abstract interface to create concrete implementation of an client implementation
	/// </summary>
	abstract class AClientImplFactory
	{
		/// <summary>
		/// Checks whether an serializer version is supported. This includes that the serializer interface must allow
		/// using the server firmware version.
		/// </summary>
		/// <param name="serializerVersion">
		/// A <see cref="Version"/>
		/// </param>
		/// <param name="serverVersion">
		/// A <see cref="Version"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public abstract bool IsSupportedVersions(Version serializerVersion, Version serverVersion);

		/// <summary>
		/// Called only after IsSupportedVersions returned true for the same pair of versions.
		/// </summary>
		public abstract IClientImpl CreateInstance(string host, int port, Version serializerVersion, Version serverVersion);
	}
}
