/*
 * Serializable base whose MxSerializationInfo constructor and GetObjectData store nothing, so each
 * subclass reads and writes its own fields and supplies CloneSettings.
 */
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
	[SerializationVersion(1),
     SerializationGuid("ED1DA62C-7363-444c-BA2D-213418986F32")]
	public abstract class AbstractSettings : IMxSerializable
	{
		protected AbstractSettings()
		{ }

		protected AbstractSettings(MxSerializationInfo info)
		{ }

		public virtual void GetObjectData(MxSerializationInfo info)
		{ }

		public abstract AbstractSettings CloneSettings();
	}
}
