/*
 * Starts the app on the platform stand-in and takes commands on standard input (see README).
 */
using System;
using System.Threading;
using StorySaverHost;

Host.Start();
string help = "commands: show | type <box name> <text> | click <text> [n] | tap <index> | answer <button> | back | quit";
Console.WriteLine(help);
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    string argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "show":
                Screen.Texts().ForEach(Console.WriteLine);
                break;
            case "type":
                string[] box = argument.Split(' ', 2);
                Screen.Type(box[0], box.Length > 1 ? box[1] : "");
                break;
            case "click":
                int space = argument.LastIndexOf(' ');
                if (space > 0 && int.TryParse(argument.Substring(space + 1), out int n))
                    Screen.Click(argument.Substring(0, space), n);
                else
                    Screen.Click(argument);
                break;
            case "tap":
                Screen.Tap(int.Parse(argument));
                break;
            case "answer":
                Host.Answer(argument);
                break;
            case "back":
                Screen.Back();
                break;
            case "quit":
                return;
            default:
                Console.WriteLine(help);
                break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }

    // Lets the app's pending work (downloads, page loads) finish before the next command.
    Thread.Sleep(300);
}
