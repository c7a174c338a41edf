/*
 * Packs unsigned values of 1 to 32 bits into 64-bit words, lowest bits first, and sends or
 * receives each word as a long on a PhotonStream. A reader must ask for the same bit counts in the
 * same order as the writer. The writer must call FinishSend to flush a partly filled word. As a
 * struct, each copy keeps its own current word and offset, so one variable must be used for a
 * whole send or receive.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
    public struct PhotonBitStream
    {
        public PhotonBitStream(PhotonStream stream)
        {
            _stream = stream;
            _value = 0;
            _offset = 0;
        }

        public bool isWriting { get { return _stream.isWriting; } }

        public bool isReading { get { return _stream.isReading; } }

        public void SendNext(uint value, int bitCount)
        {
            int newOffset = _offset + bitCount;

            if (newOffset <= 64)
            {
                Pack(value, bitCount);

                if (newOffset == 64)
                {
                    _stream.SendNext((long)_value);
                    _value = 0;
                    _offset = 0;
                }
                else
                {
                    _offset = newOffset;
                }
            }
            else
            {
                // Example: offset 60 and 8 bits give newOffset 68. The 4 low bits fill bits 60 to
                // 63 and that word is sent; the 4 high bits start the next word, leaving offset 4.
                newOffset -= 64;
                int bitsLeft = bitCount - newOffset;
                Pack(value, bitsLeft);
                _stream.SendNext((long)_value);
                _value = 0;
                _offset = 0;
                Pack(value >> bitsLeft, newOffset);
                _offset = newOffset;
            }
        }

        public void FinishSend()
        {
            if (0 < _offset)
            {
                _stream.SendNext((long)_value);
                _value = 0;
                _offset = 0;
            }
        }

        public uint RecieveNext(int bitCount)
        {
            // A new word is read whenever the last one was used up exactly, or when none has been
            // read yet.
            if (_offset == 0)
            {
                _value = (ulong)(long)_stream.ReceiveNext();
            }

            uint result;
            int newOffset = _offset + bitCount;

            if (newOffset <= 64)
            {
                result = Unpack(bitCount);
                if (newOffset == 64)
                {
                    _offset = 0;
                }
                else
                {
                    _offset = newOffset;
                }
            }
            else
            {
                // Mirrors the split in SendNext. The low bits come from the end of the current
                // word and the high bits from the start of the next, joined by shifting the high
                // part left by bitsLeft.
                newOffset -= 64;
                int bitsLeft = bitCount - newOffset;
                result = Unpack(bitsLeft);
                _value = (ulong)(long)_stream.ReceiveNext();
                _offset = 0;
                result |= Unpack(newOffset) << bitsLeft;
                _offset = newOffset;
            }

            return result;
        }

        private void Pack(uint value, int bitCount)
        {
            // The mask keeps only the low bitCount bits of value (5 bits gives 0x1F), so a larger
            // value cannot spill into the next field.
            _value |= ((ulong)(value & (0xFFFFFFFF >> 32 - bitCount))) << _offset;
        }

        private uint Unpack(int bitCount)
        {
            return (uint)((_value >> _offset) & (0xFFFFFFFF >> 32 - bitCount));
        }

        private PhotonStream _stream;
        private ulong _value;
        private int _offset;
    }
}
