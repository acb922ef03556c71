// Stand-in for UNET's NetworkInstanceId: the number the local host gives each networked object.
namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		readonly uint value;

		public NetworkInstanceId(uint value) { this.value = value; }

		public uint Value { get { return value; } }
		public bool IsEmpty() { return value == 0; }

		public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.value == value; }
		public override int GetHashCode() { return (int)value; }
		public override string ToString() { return value.ToString(); }
	}
}
