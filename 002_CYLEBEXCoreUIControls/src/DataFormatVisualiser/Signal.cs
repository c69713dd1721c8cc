using System;
using System.Drawing;
using System.Windows.Forms;

namespace CYLEBEX.Core.UI.Controls.DataFormatVisualiser
{
    /// <summary>
    /// One signal placed in the 64-bit payload of the owning DataVisualisation. Signal bit i maps
    /// to a display position from 0 to 63, where each byte is listed most significant bit first.
    /// The mapping depends on the owner's BitFormatting and, for MotorolaB and the Intel limit, on
    /// its FrameLength.
    /// </summary>
    public class Signal
    {
        /// <summary>
        /// The _owner
        /// </summary>
        private DataVisualisation _owner = null;
        /// <summary>
        /// The _start bit
        /// </summary>
        private uint _startBit = 0;
        /// <summary>
        /// The _bit length
        /// </summary>
        private uint _bitLength = 8;
        /// <summary>
        /// The _value
        /// </summary>
        private uint _value = 0;
        /// <summary>
        /// The _value colour
        /// </summary>
        private Color _valueColour = Color.Red;
        /// <summary>
        /// The _signal mask
        /// </summary>
        private bool[] _signalMask = new bool[64];
        /// <summary>
        /// The _value mask
        /// </summary>
        private bool[] _valueMask = new bool[64];
        /// <summary>
        /// Initializes a new instance of the <see cref="Signal"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public Signal(DataVisualisation owner)
        {
            this._owner = owner;
            // Setting ValueColour here also derives MaskColour, which would otherwise stay
            // Color.Empty.
            this.ValueColour = Color.Red;
        }

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event EventHandler ValueChanged;
        /// <summary>
        /// Occurs when [bit length changed].
        /// </summary>
        public event EventHandler BitLengthChanged;
        /// <summary>
        /// Occurs when [start bit changed].
        /// </summary>
        public event EventHandler StartBitChanged;
        /// <summary>
        /// Gets or sets the start bit.
        /// </summary>
        /// <value>
        /// The start bit.
        /// </value>
        public uint StartBit
        {
            get { return _startBit; }
            set 
            { 
                // There is no range check and the event fires even when the value is unchanged.
                // Keep StartBit and BitLength within MaxBitLength, or positions past 63 index
                // outside the 64-entry mask arrays.
                _startBit = value;
                if (this.StartBitChanged != null)
                {
                    this.StartBitChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets the end bit.
        /// </summary>
        /// <value>
        /// The end bit.
        /// </value>
        public uint EndBit 
        {
            get 
            {
                // EndBit is the display position of the last signal bit. With Intel, StartBit 3
                // and BitLength 8, the last bit sums to 10, which is byte 1, position 8 + 7 - 2 =
                // 13.
                if (this._bitLength > 0)
                {
                    return this.GetBitIndex(this._bitLength - 1);
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the length of the bit.
        /// </summary>
        /// <value>
        /// The length of the bit.
        /// </value>
        public uint BitLength
        {
            get { return _bitLength; }
            set 
            { 
                _bitLength = value;
                if (this.BitLengthChanged != null)
                {
                    this.BitLengthChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public uint Value
        {
            get { return _value; }
            set 
            { 
                _value = value;
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the mask colour.
        /// </summary>
        /// <value>
        /// The mask colour.
        /// </value>
        public Color MaskColour { get; set; }
        /// <summary>
        /// Gets or sets the colour of the value.
        /// </summary>
        /// <value>
        /// The colour of the value.
        /// </value>
        public Color ValueColour 
        {
            get { return _valueColour; }
            set 
            {
                _valueColour = value;
                // This overwrites MaskColour, so a custom MaskColour must be set after
                // ValueColour.
                MaskColour = ControlPaint.LightLight(ControlPaint.LightLight(value));
            }
        }

        /// <summary>
        /// Gets the max bit length.
        /// </summary>
        /// <value>
        /// The max bit length.
        /// </value>
        public uint MaxBitLength
        {
            get 
            {
                uint maxLength = 0;

                switch(this._owner.BitFormatting)
                {
                    case BitFormat.Intel:
                    case BitFormat.MotorolaB:
                        // This is uint arithmetic, so StartBit must not exceed FrameLength * 8.
                        // FrameLength 8 with StartBit 10 gives 54.
                        maxLength = (this._owner.FrameLength * 8) - this._startBit;
                        break;
                    case BitFormat.MotorolaF:
                        // MotorolaF runs down toward display position 0, so the room left is the
                        // first position plus one. StartBit 10 is in byte 1, giving 8 + (8 - 2) =
                        // 14 bits, at positions 13 down to 0.
                        uint byteIndex = this.GetByteIndex(0);
                        if (byteIndex > 0)
                        {
                            maxLength = byteIndex * 8;
                        }
                        maxLength += (8 - (this._startBit - byteIndex * 8));
                        break;
                }
                return maxLength; 
            }
        }

        /// <summary>
        /// Gets the index of the byte.
        /// </summary>
        /// <param name="bitIndex">Index of the bit.</param>
        /// <returns></returns>
        public uint GetByteIndex(uint bitIndex)
        {
            uint byteIndex = 0;
            switch (this._owner.BitFormatting)
            {
                case BitFormat.Intel:
                    // This equals (StartBit + bitIndex) / 8; the branch only skips the arithmetic
                    // for the first byte.
                    if(this._startBit + bitIndex > 7)
                    {
                        byteIndex = ((this._startBit + bitIndex) - ((this._startBit + bitIndex) % 8)) / 8;
                    } else {
                        byteIndex = 0;
                    }
                    break;
                case BitFormat.MotorolaF:
                    if(this._startBit + bitIndex > 7)
                    {
                        byteIndex = ((this._startBit + bitIndex) - ((this._startBit + bitIndex) % 8)) / 8;
                    } else {
                        byteIndex = 0;
                    }                   
                    break;
                case BitFormat.MotorolaB:
                    // MotorolaB counts bytes from the end of the frame: FrameLength 8 with
                    // StartBit 10 gives byte 7 - 1 = 6. A sum at or past FrameLength * 8 wraps in
                    // uint.
                    byteIndex = (this._owner.FrameLength - 1) - (((this._startBit + bitIndex) - ((this._startBit + bitIndex) % 8)) / 8);
                    break;
            }
            return byteIndex;
        }

        /// <summary>
        /// Gets the index of the bit format.
        /// </summary>
        /// <param name="bitIndex">Index of the bit.</param>
        /// <returns></returns>
        public int GetBitFormatIndex(uint bitIndex)
        {
            int index = -1;
            uint byteIndex = bitIndex / 8;
            switch (this._owner.BitFormatting)
            {
                case BitFormat.Intel:
                case BitFormat.MotorolaF:
                    // This mirrors the bit within its byte: 0 maps to 7, 3 to 4 and 8 to 15. The
                    // mapping is its own inverse, so it converts both ways between bit number and
                    // display position.
                    index = ((8 * ((int)byteIndex + 1)) - 1) - (int)(bitIndex - byteIndex * 8);
                    break;
                case BitFormat.MotorolaB:
                    // This reverses across the whole frame, so FrameLength 8 maps bit 0 to 63.
                    // Only this case can go negative, once bitIndex reaches FrameLength * 8, and
                    // then -1 is returned.
                    index = (int)this._owner.FrameLength * 8 - 1 - (int)bitIndex;
                    break;
            }
            if (index < 0)
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// Gets the index of the signal.
        /// </summary>
        /// <param name="bitIndex">Index of the bit.</param>
        /// <returns></returns>
        public int GetSignalIndex(uint bitIndex)
        {
            // Takes a display position and returns the signal bit drawn there, the inverse of
            // GetBitIndex. The result is not checked against BitLength, so values below 0 or at or
            // above BitLength lie outside the signal.
            int index = this.GetBitFormatIndex(bitIndex);
            if (index >= 0)
            {
                switch (this._owner.BitFormatting)
                {
                    case BitFormat.Intel:
                    case BitFormat.MotorolaB:
                        index -= (int)this._startBit;
                        break;
                    case BitFormat.MotorolaF:
                        // For MotorolaF, positions step down by one per signal bit, so the
                        // distance from the position of signal bit 0 is the signal index. With
                        // StartBit 3, bit 0 sits at 4, so position 2 is signal bit 2.
                        index = (int)(this.GetBitIndex(0) - bitIndex);
                        break;
                }
            }
            return index;
        }

        /// <summary>
        /// Gets the index of the bit.
        /// </summary>
        /// <param name="signalBitIndex">Index of the signal bit.</param>
        /// <returns></returns>
        public uint GetBitIndex(uint signalBitIndex)
        {
            uint bitIndex = 0;
            uint byteIndex = this.GetByteIndex(signalBitIndex);
            switch (this._owner.BitFormatting)
            {
                case BitFormat.Intel:
                    // With StartBit 3, signal bit 0 is at position 4, and bit 5 (sum 8) is at 8 +
                    // 7 = 15.
                    bitIndex = (byteIndex * 8) + (7 - ((this._startBit + signalBitIndex) % 8));
                    break;
                case BitFormat.MotorolaB:
                    // With FrameLength 8 and StartBit 10, signal bit 0 is at position 53.
                    bitIndex = (this._owner.FrameLength * 8) - 1 - (this._startBit + signalBitIndex);
                    break;
                case BitFormat.MotorolaF:
                    byteIndex = this.GetByteIndex(0);
                    // Positions step down from the start bit's position: StartBit 3 gives 4, 3, 2,
                    // 1, 0. Signal bits past MaxBitLength wrap in uint.
                    bitIndex = (byteIndex * 8) + (7 - this._startBit % 8) - signalBitIndex;
                    break;
            }
            return bitIndex;
        }

        /// <summary>
        /// Gets the masks.
        /// </summary>
        /// <param name="signalMask">The signal mask.</param>
        /// <param name="valueMask">The value mask.</param>
        public void GetMasks(out bool[] signalMask, out bool[] valueMask)
        {
            // The same two arrays are reused on every call, so they are cleared first. The out
            // parameters receive these shared arrays, so a later call on this Signal overwrites
            // what an earlier caller holds.
            for (int i = 0; i < 64; i++)
            {
                this._signalMask[i] = false;
                this._valueMask[i] = false;
            }

            if (this._bitLength > 0)
            {
                for (int i = 0; i < this._bitLength; i++)
                {
                    uint bitIndex = this.GetBitIndex((uint)i);
                    // Bit i of Value is drawn at the position of signal bit i. The signal mask
                    // marks that position whether or not the bit is set.
                    this._valueMask[bitIndex] = (this.Value & (1UL << i)) != 0;
                    this._signalMask[bitIndex] = true;
                }
            }
            signalMask = this._signalMask;
            valueMask = this._valueMask;
        }
    }
}
