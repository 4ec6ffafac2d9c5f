/*
 * Emits one stored Deflate block per call: a 3-bit header, padding to a byte boundary, the 16-bit
 * length and its complement, then up to that many bytes copied from the input. The input is then
 * advanced past the copied bytes.
 */
namespace Unity.IO.Compression
{
	using System.Runtime.CompilerServices;

	/// <devdoc>
	///    <para>
	///       Writes uncompressed (stored) blocks for the 
	///       Deflate algorithm.
	///    </para>
	/// </devdoc>
	internal class CopyEncoder
	{
		// Code for compressed blocks without any fixed or dynamic huffman trees
		// 000 (3 bits)

		// padding is 5 bits, plus len.  In some cases, padding may be up to 7 bits, making this size 8
		private const int PaddingSize = 5;

		// We need to subtract 5 bytes for the padding and len fields of the block.
		private const int MaxUncompressedBlockSize = 65536;

		public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
		{
			int len = 0;

			// With no input the block is empty, with length 0 and complement 0xFFFF.
			if (input != null)
			{
				// subtract the padding size off the length of what we can write.
				len = System.Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);

				// Keep the block within the maximum uncompressed block size.
				if (len > MaxUncompressedBlockSize - PaddingSize)
				{
					// Example with 0 bits buffered: 100000 bytes of input and 70000 free gives
					// min(100000, 69995) = 69995, which is capped here to 65531.
					len = MaxUncompressedBlockSize - PaddingSize;
				}
			}

			if (isFinal)
			{
				output.WriteBits(3, 1); // Final block = 1, type = 00 (no compression)
			}
			else
			{
				output.WriteBits(3, 0); // Not final, type = 00
			}

			output.FlushBits(); // Pad to the next byte

			// write 32 bits with length in first 16 and complement in second 16 (i.e.  len | ~len << 16)
			WriteLenNLen((ushort)len, output);

			// Write the actual data
			if (input != null && len > 0)
			{
				output.WriteBytes(input.Buffer, input.StartIndex, len);
				// Consuming after the write moves StartIndex, so the next call continues with the
				// unwritten bytes.
				input.ConsumeBytes(len);
			}
		}

		private void WriteLenNLen(ushort len, OutputBuffer output)
		{
			output.WriteUInt16(len);

			ushort complement = (ushort)~len;
			output.WriteUInt16(complement);
		}
	}
}
