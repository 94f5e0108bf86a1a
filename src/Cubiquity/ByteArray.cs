using System;

namespace Cubiquity
{
	/// <summary>
	/// Eight bytes packed into one ulong. Index 0 is the least significant byte.
	/// </summary>
	public struct ByteArray
	{
		ulong data;

		public int Length
		{
			get { return sizeof(ulong); }
		}

		public byte this[uint index]
		{
			get
			{
				if (index >= Length)
				{
					throw new ArgumentOutOfRangeException("Index out of range");
				}
				
				// Index 2 reads bits 16 to 23.
				return (byte)(getEightBitsAt( index * 8 ));
			}
			
			set
			{
				if (index >= Length)
				{
					throw new ArgumentOutOfRangeException("Index out of range");
				}
				
				setEightBitsAt(index * 8, value);
			}
		}
		
		// The calculation in this function assumes 'offset' is one of 
		// 0, 8, 16, ... 48, 56 as per the logic above.
		ulong getEightBitsAt(uint offset)
		{
			ulong mask = 0xff;
			ulong result = data;
			result >>= (int)offset;
			result &= mask;
			return result;
		}
		
		// The calculation in this function assumes 'offset' is one of 
		// 0, 8, 16, ... 48, 56 as per the logic above.
		void setEightBitsAt(uint offset, ulong val)
		{
			ulong mask = 0xff;
			mask <<= (int)offset;
			// Clears the target byte before OR-ing, so old bits don't survive.
			data &= ~mask;
			val <<= (int)offset;
			val &= mask;
			data |= val;
		}
	}
}
