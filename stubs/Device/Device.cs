// Stand-in for the phone: launches the app's MainLauncher activity, then takes one action a line from standard input
// (tap <view id name>, show <image file>, back, quit) and prints the screen in front after launch and after each action.
using Android.App;
using ZXing.Mobile;

Host.Launch(typeof(ObvoFen.MainActivity).Assembly);
Host.Print();
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Trim().Split(' ', 2);
    try
    {
        switch (words[0])
        {
            case "tap": Host.Tap(words[1]); break;
            case "show": Camera.Show(words[1]); break;
            case "back": Host.Back(); break;
            case "quit": Environment.Exit(0); break;
            default: Console.WriteLine("Actions: tap <view id name>, show <image file>, back, quit"); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
    Host.Print();
}
Environment.Exit(0);
