/*
 * Maps values between bool properties and int fields, and provides numbered methods that pass ints
 * and strings through out and ref parameters and private fields. Because of those fields, results
 * depend on earlier calls: Method4 stores its inputs for Method5 to report, and Method6 returns
 * the strings from its previous call alongside the new ones.
 */
using System;

namespace GARLAVEX.Platform
{
	public class MapperComponentUtils
	{
		public bool Direction;
		public bool IsLoad;

		/// <summary>
		/// Method5 reports these starting values until Method4 overwrites them.
		/// </summary>
		private int _privateI1 = 10001;
		private int _privateI2 = 10002;
		private int _privateI3 = 10003;
		private int _privateI4 = 10004;
		private int _privateI5 = 10005;

		private string _privateS1 = null;
		private string _privateS2 = null;
		
		public void BoolPropToIntField(ref bool boolProp, ref int intField)
		{
			// When loading, any nonzero int, such as 5 or -1, becomes true; when saving, the field
			// is only ever set to 1 or 0.
			if (IsLoad)
			{
				// Database => DataSetObject
				if (intField == 0)
				{
					boolProp = false;
				}
				else
				{
					boolProp = true;
				}
			}
			else
			{
				// DataSetObject => Database
				if (boolProp)
				{
					intField = 1;
				}
				else
				{
					intField = 0;
				}
			}
		}
		
		#region Methods

		public string Method1(string s1, string s2, string s3, string s4, string s5)
		{
			return s1 + ' ' + s2 + ' ' + s3 + ' ' + s4 + ' ' + s5;
		}

		public int Method2(int i1, int i2)
		{
			return (i1 + i2);
		}

		public int Method3(int i1)
		{
			return (i1 + 1000);
		}

		/// <summary>
		/// Method4(7, out a, 8, out b, 9) sets a to 100 and b to 200, stores all five values, and
		/// returns "7 100 8 200 9".
		/// </summary>
		public string Method4(int i1, out int i2, int i3, out int i4, int i5)
		{
			i2 = 100;
			i4 = 200;
			String s1 = String.Format("{0}", i1);
			String s2 = String.Format("{0}", i2);
			String s3 = String.Format("{0}", i3);
			String s4 = String.Format("{0}", i4);
			String s5 = String.Format("{0}", i5);
			
			_privateI1 = i1;
			_privateI2 = i2;
			_privateI3 = i3;
			_privateI4 = i4;
			_privateI5 = i5;
			return Method1(s1, s2, s3, s4, s5);
		}

		/// <summary>
		/// If Method4 has not been called, Method5(1, 2, out p2, out f2, ref p3 = 10, ref f3 = 20)
		/// leaves p3 at 813 and f3 at 923 and returns "PRIVATE: '10001 10002 10003 10004 10005'
		/// PARAMETER: '1 2 602 702 813 923'".
		/// </summary>
		public string Method5(int p1, int f1, out int p2, out int f2, ref int p3, ref int f3)
		{
			String s1 = String.Format("{0}", _privateI1);
			String s2 = String.Format("{0}", _privateI2);
			String s3 = String.Format("{0}", _privateI3);
			String s4 = String.Format("{0}", _privateI4);
			String s5 = String.Format("{0}", _privateI5);
			string strPrivate = Method1(s1, s2, s3, s4, s5);
			
			p2 = 602;
			f2 = 702;
			p3 = p3 + 803;
			f3 = f3 + 903;
			
			s1 = String.Format("{0}", p1);
			s2 = String.Format("{0}", f1);
			s3 = String.Format("{0}", p2);
			s4 = String.Format("{0}", f2);
			s5 = String.Format("{0}", p3);
			String s6 = String.Format("{0}", f3);
			string strParameter = Method1(s1, s2, s3, s4, s5) + ' ' + s6;

			String strMethod5 = "PRIVATE: '" + strPrivate + "' PARAMETER: '" + strParameter + "'";
			return strMethod5;
		}
		
		/// <summary>
		/// A first call with "a" and "b" sets s1 to "[:a]" and s2 to "[:b]" and returns
		/// "([:a],[:b])"; a later call with "c" and null gives "[a:c]" and "[b:]", because null is
		/// stored as "".
		/// </summary>
		public string Method6(ref String s1, ref String s2)
		{
			// These are what the properties have been previously set to....
			String sSavedPropertyS1 = (_privateS1 == null ? "" : _privateS1);
			String sSavedPropertyS2 = (_privateS2 == null ? "" : _privateS2);

			// These are what the items to be set are....
			String sSet1 = (s1 == null ? "" : s1);
			String sSet2 = (s2 == null ? "" : s2);

			// These are what is being passed back....
			s1 = String.Format("[{0}:{1}]", sSavedPropertyS1, sSet1);
			s2 = String.Format("[{0}:{1}]", sSavedPropertyS2, sSet2);

			// Now save the properties....
			_privateS1 = sSet1;
			_privateS2 = sSet2;

			String sReturned = "(" + s1 + "," + s2 + ")";
			return sReturned;
		}

		#endregion Methods

	}
}
