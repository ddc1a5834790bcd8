using System;
using System.Text;

namespace GARLAVEX.Platform.IO
{
	/// <summary>
	/// This class provides methods (procedures) for basic encyrption/decryption.
	/// </summary>
	public class CryptoRC4
	{
		/// <summary>
		/// The box has 255 entries, and every index and sum is taken modulo 255, so box values stay
		/// in 0..254.
		/// </summary>
		private static int m_BoxLen = 255;
		private byte[] m_Box = new byte[m_BoxLen];
		private string m_EncryptionKeyAscii = "";
               private string m_EncryptionKeyUcode = "";
		private char[] m_OutputBuffer = null;
		private byte[] m_OutputBytes = null;

		// Default Encoding for output stream
		// Latin-1 maps every byte to one char and back, as the ANSI code page does on Windows;
		// Mono's default encoding is UTF-8, which is not byte-preserving.
		private Encoding m_EncDefault = Encoding.GetEncoding(28591);



		// Class accessors
		public char[] Value_Chars
		{
			get{ return m_OutputBuffer; }
		}
		public byte[] Value_Bytes
		{
			get{ return m_OutputBytes; }
		}
		public string Value_String
		{
			get{ return new string(m_OutputBuffer); }
		}

		/// <summary>
		/// EncryptionKeyAscii Attribute: When a key is entered, the ascii conversion of
		/// the key is stored for use in the encryption/decryption operations.
		/// </summary>
		public string EncryptionKey
		{
			get{ return m_EncryptionKeyUcode; }
			set{
				   // The box is rebuilt only when the key changes.
				   if (m_EncryptionKeyUcode != value)
				   {
						m_EncryptionKeyUcode = value;
						long i = 0, j = 0;
						byte tmp = 0;

						// convert to ascii
						Encoding Enc_Unicode= Encoding.Unicode;
						Encoding Enc_Ascii	= Encoding.ASCII;

						// Non-ASCII characters become '?' before use.
						byte[] bytKey = Encoding.Convert(Enc_Unicode, Enc_Ascii, 
															Enc_Unicode.GetBytes(m_EncryptionKeyUcode));
						char[] chrAsciiKey = new char[Enc_Ascii.GetCharCount(bytKey, 0, bytKey.Length)];
						Enc_Ascii.GetChars(bytKey, 0, bytKey.Length, chrAsciiKey, 0);
						m_EncryptionKeyAscii = new string(chrAsciiKey);

						long keyLen = m_EncryptionKeyUcode.Length;
			
						// Encrypt/Decyrpt Key
						for(i=0; i < m_BoxLen; i++)
							m_Box[i] = (byte)i;
						for(i=0; i < m_BoxLen; i++) 
						{
							// Key characters repeat cyclically; with a 3-character key, i = 0, 3,
							// 6 all use the first character.
							j = (j + m_Box[i] + chrAsciiKey[i % keyLen]) % m_BoxLen;
							tmp = m_Box[i];
							m_Box[i] = m_Box[j];
							m_Box[j] = tmp;
						}
				   }
			}
		}

		// Methods
		public bool Encrypt(ref string Buffer)
		{
			byte[] inChars = m_EncDefault.GetBytes(Buffer);
			return Encrypt(ref inChars, inChars.Length);
		}
		public bool Encrypt(ref byte[] Buffer, int BufLen)
		{
			//
			// Encrypt/Decrypt source buffer based on current encryption key.
			//
			try
			{
				// clone buffer so base buffer not changed.
				byte[] inChars = new byte[BufLen];

				// clone Box so base box not changed.
				byte[] theBox = new byte[m_Box.Length];
				// Works on a copy, so each call starts from the key's initial box. Running the
				// output through again with the same key and length restores the input, since it
				// is input XOR keystream.
				m_Box.CopyTo(theBox, 0);

				int i=0, j=0, temp=0;
				for(; i < BufLen; i++) 
				{
					j = (j + 1) % m_BoxLen;
					temp = (temp + theBox[j]) % m_BoxLen;
					byte tmp = theBox[j];
					theBox[j] = theBox[temp];
					theBox[temp] = tmp;
					byte x = Buffer[i];
					byte y = theBox[(theBox[j] + theBox[temp]) % m_BoxLen];
					inChars[i] = (byte)(x ^ y);
				}

				// Convert output data using the default encoding
				m_OutputBytes = inChars;
				// The outputs are replaced on every call, so read them before the next call.
				// Latin-1 gives one char per byte.
				m_OutputBuffer = new char[m_EncDefault.GetCharCount(inChars,0,inChars.Length)];
				m_EncDefault.GetChars(inChars, 0, inChars.Length, m_OutputBuffer, 0);
				return true;
			}
			catch
			{
			}
			// On any exception, for example when BufLen exceeds Buffer's length, the previous
			// outputs stay in place.
			return false;
		}

	}
}
