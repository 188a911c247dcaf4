// Stand-in for the browser plug-in: starts the designer and feeds it input lines from standard input.
using System;
using System.Text;

namespace Silverlight.Host
{
    public static class Program
    {
        public static void Main()
        {
            Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
            Session session = new Session();
            Console.Write(session.Run(string.Empty));
            string line;
            while ((line = Console.ReadLine()) != null)
                Console.Write(session.Run(line));
        }
    }
}
