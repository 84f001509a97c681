/*
 * Command-line entry point. It parses a region and an optional edge type, threshold and minimum
 * score, then starts the library and loads the image. It runs one learn-and-match pass before
 * opening the window. Any stage that fails prints to standard error and returns 1 without showing
 * the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CVTOOLSUtils;

namespace CVTOOLSExample03 {
    public static class Program {
        private const string usage =
            "usage: CVTOOLSExample03.exe IMAGE U0 V0 WIDTH HEIGHT [ed_threshold|ed_gradient] [THRESHOLD] [MIN_SCORE]";

        /// <summary>
        /// Learns the model in the region U0 V0 WIDTH HEIGHT of IMAGE, matches it over the whole
        /// image, prints a line a match and shows them. Exits with 1 on a mistake, with no window.
        /// </summary>
        [STAThread]
        public static int Main(string[] args) {
            UpdateParametersArg arg = new UpdateParametersArg();
            try {
                // With fewer than five arguments, args[4] throws, and the catch turns that into
                // the usage message, as it does for any value that doesn't parse.
                arg.roi.u0 = int.Parse(args[1]);
                arg.roi.v0 = int.Parse(args[2]);
                arg.roi.width = int.Parse(args[3]);
                arg.roi.height = int.Parse(args[4]);
                // Optional values are positional; any left out keep the values UpdateParametersArg
                // starts with. The edge type must be spelt as an ed_type member name.
                if (args.Length > 5) arg.edge_type = (ed_type)Enum.Parse(typeof(ed_type), args[5]);
                if (args.Length > 6) arg.threshold = int.Parse(args[6]);
                // Invariant culture makes "0.75" parse the same way on machines whose decimal
                // separator is a comma.
                if (args.Length > 7) arg.min_score = double.Parse(args[7], System.Globalization.CultureInfo.InvariantCulture);
            } catch (Exception) {
                Console.Error.WriteLine(usage);
                return 1;
            }

            // The library is started before the form is created, since UpdateParameters calls into
            // it at once.
            cv_return init = CVTOOLSwrapper.CVTOOLS_Init();
            if (init < 0) {
                Console.Error.WriteLine("CVTOOLS_Init failed: {0} ({1})", init, (int)init);
                return 1;
            }

            Bitmap image;
            try {
                image = new Bitmap(args[0]);
            } catch (Exception e) {
                Console.Error.WriteLine("cannot read image {0}: {1}", args[0], e.Message);
                return 1;
            }

            PMExampleForm form = new PMExampleForm(image);
            try {
                form.UpdateParameters(arg);
            } catch (InvalidOperationException e) {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            // Blocks until the window closes; the process then returns 0.
            Application.Run(form);
            return 0;
        }
    }
}
