using System.Text;

/// <summary>
/// MurmurHash2 (32-bit, seed 0xc58f1a7b) of a string's UTF-8 bytes: the same id gives the same
/// hash on every client, so all of them pick the same spawn preset and capture zone.
/// </summary>
public static class MurmurHash2UInt32Hack
{
	private const uint Seed = 0xc58f1a7b;
	private const uint M = 0x5bd1e995;
	private const int R = 24;

	public static uint Hash(string data)
	{
		return Hash(Encoding.UTF8.GetBytes(data ?? string.Empty));
	}

	private static uint Hash(byte[] data)
	{
		int length = data.Length;
		if (length == 0)
			return 0;
		uint h = Seed ^ (uint)length;
		int index = 0;
		while (length >= 4)
		{
			uint k = (uint)(data[index] | data[index + 1] << 8 | data[index + 2] << 16 | data[index + 3] << 24);
			k *= M;
			k ^= k >> R;
			k *= M;
			h *= M;
			h ^= k;
			index += 4;
			length -= 4;
		}
		switch (length)
		{
			case 3:
				h ^= (uint)(data[index] | data[index + 1] << 8);
				h ^= (uint)data[index + 2] << 16;
				h *= M;
				break;
			case 2:
				h ^= (uint)(data[index] | data[index + 1] << 8);
				h *= M;
				break;
			case 1:
				h ^= data[index];
				h *= M;
				break;
		}
		h ^= h >> 13;
		h *= M;
		h ^= h >> 15;
		return h;
	}
}
