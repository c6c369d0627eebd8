// Part of the stand-in for the insurer's server: the program's start.
using ApiServer;

ApiServerHost.Create(args).Run();
