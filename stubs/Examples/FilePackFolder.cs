// Example for part 005's file package (FileHandler.FilePack / FileUnpack, one file each): packs every
// file of a folder into a second folder and unpacks those into a third, then compares each file with
// its original. The package key stays the placeholder the code has. Run from the checkout, after the
// build, with Mono's C# shell:
//   csharp -r:bin/VSFBase.dll stubs/Examples/FilePackFolder.cs -- <folder> <packed folder> <unpacked folder>
using System.IO;
using GARLAVEX.Platform.IO;

string from = Args[0], packed = Args[1], unpacked = Args[2];
new DirectoryInfo(packed).Create();
new DirectoryInfo(unpacked).Create();
int same = 0, files = 0;
foreach (string file in FileHandler.Search(from, null))
{
	string name = Path.GetFileName(file);
	bool ok = FileHandler.FilePack(file, Path.Combine(packed, name))
		&& FileHandler.FileUnpack(Path.Combine(packed, name), Path.Combine(unpacked, name));
	bool equal = ok && Convert.ToBase64String(File.ReadAllBytes(file)) == Convert.ToBase64String(File.ReadAllBytes(Path.Combine(unpacked, name)));
	Console.WriteLine("{0}: {1} bytes, packed {2} bytes, unpacked {3}", name, new FileInfo(file).Length,
		ok ? new FileInfo(Path.Combine(packed, name)).Length : 0, equal ? "same" : "DIFFERENT");
	files++;
	if (equal) same++;
}
Console.WriteLine("{0} of {1} files restored", same, files);
