// Lists one folder of a WebDAV server: Example HOST PORT USER PASSWORD [ROOT] [FOLDER]
using System;
using WebDavClient;

var session = new WebDavSession(args[0], int.Parse(args[1]), false, args.Length > 4 ? args[4] : "", args[2], args[3]);
foreach (var entry in await session.ListFolderAsync(args.Length > 5 ? args[5] : ""))
{
    Console.WriteLine("{0,-6} {1,10} {2:yyyy-MM-dd HH:mm} {3}", entry.IsFolder ? "<DIR>" : "", entry.Length, entry.LastModifiedTime, entry.Name);
}
