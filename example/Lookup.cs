#:project ../src/Canc.csproj
// Prints the address that the CANC API holds for each code on the command line.
using var client=new CancClient();
foreach(var code in args)Console.WriteLine($"{code}: {await client.LookupAsync(code)}");
