using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace GALRIRIX.Tests.Html
{
    /// <summary>
    /// Runs a page of html/ in headless Chromium. The page is copied into a temp folder with a
    /// &lt;base&gt; pointing back at its real folder, and a script put first in its head replaces
    /// window.external with a fake that records each call (name and arguments) into the DOM and
    /// returns the canned answer given by the test; a driver script put at the end of the body plays
    /// the user. The calls are read back from the DOM that Chromium dumps.
    /// </summary>
    public static class PageHarness
    {
        public class Call
        {
            public string Name;
            public string[] Args;
        }

        public class Result
        {
            public List<Call> Calls;
            /// <summary>The page's DOM after the driver ran, as Chromium serializes it.</summary>
            public string Dom;
        }

        const string Prelude = @"
function __record(name, args) {
  var box = document.getElementById('__calls');
  if (!box) { box = document.createElement('div'); box.id = '__calls'; document.documentElement.appendChild(box); }
  var pre = document.createElement('pre'); pre.className = '__call'; pre.setAttribute('data-name', name);
  for (var i = 0; i < args.length; i++) { var c = document.createElement('code'); c.textContent = String(args[i]); pre.appendChild(c); }
  box.appendChild(pre);
}
window.onerror = function (msg, src, line) { __record('__error', [msg + ' at ' + src + ':' + line]); };
function __fake(members) {
  var fake = {};
  Object.keys(members).forEach(function (name) {
    fake[name] = function () {
      var args = [].slice.call(arguments);
      __record(name, args);
      var m = members[name];
      return typeof m === 'function' ? m.apply(null, args) : m;
    };
  });
  return fake;
}
";

        /// <summary>The html/ folder of the repository, found by walking up from the test assembly.</summary>
        public static string HtmlRoot
        {
            get
            {
                for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var html = Path.Combine(dir.FullName, "html");
                    if (File.Exists(Path.Combine(html, Path.Combine("ReportGenerator", "index.doc.html"))))
                        return html;
                }
                throw new DirectoryNotFoundException("html/ not found above " + AppDomain.CurrentDomain.BaseDirectory);
            }
        }

        static string FindChromium()
        {
            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                foreach (var name in new[] { "chromium", "chromium-browser" })
                    if (dir.Length > 0 && File.Exists(Path.Combine(dir, name)))
                        return Path.Combine(dir, name);
            throw new FileNotFoundException(
                "chromium is not installed: apt-get install -y --no-install-recommends chromium");
        }

        /// <param name="page">path under html/, e.g. "Deals/index-fa.html"</param>
        /// <param name="fake">a JS object literal: member name to the value returned or a function of the arguments</param>
        /// <param name="driver">JS run after the page's own scripts</param>
        public static Result Run(string page, string fake, string driver)
        {
            var pagePath = Path.Combine(HtmlRoot, page);
            var temp = Path.Combine(Path.GetTempPath(), "galririx-html-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            try
            {
                var baseHref = new Uri(Path.GetDirectoryName(pagePath) + Path.DirectorySeparatorChar).AbsoluteUri;
                var html = File.ReadAllText(pagePath, Encoding.UTF8);
                var head = html.IndexOf("<head>", StringComparison.OrdinalIgnoreCase) + "<head>".Length;
                html = html.Insert(head, "<base href=\"" + baseHref + "\"><script>" + Prelude +
                    "window.external = __fake(" + fake + ");</script>");
                var end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                html = html.Insert(end, "<script>" + driver + "</script>");
                var harness = Path.Combine(temp, "harness.html");
                File.WriteAllText(harness, html, new UTF8Encoding(false));

                var info = new ProcessStartInfo(FindChromium(),
                    "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                    "--disable-component-update --disable-sync --user-data-dir=\"" + Path.Combine(temp, "profile") +
                    "\" --virtual-time-budget=5000 --dump-dom \"" + new Uri(harness).AbsoluteUri + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8,
                };
                string dom;
                using (var process = Process.Start(info))
                {
                    process.ErrorDataReceived += (s, e) => { };
                    process.BeginErrorReadLine();
                    var output = process.StandardOutput.ReadToEndAsync();
                    if (!process.WaitForExit(120000))
                    {
                        process.Kill();
                        throw new TimeoutException("chromium did not finish with " + page);
                    }
                    dom = output.Result;
                }
                var calls = Regex.Matches(dom, "<pre class=\"__call\" data-name=\"([^\"]*)\">(.*?)</pre>", RegexOptions.Singleline)
                    .Cast<Match>()
                    .Select(m => new Call
                    {
                        Name = m.Groups[1].Value,
                        Args = Regex.Matches(m.Groups[2].Value, "<code>(.*?)</code>", RegexOptions.Singleline)
                            .Cast<Match>().Select(a => WebUtility.HtmlDecode(a.Groups[1].Value)).ToArray()
                    })
                    .ToList();
                return new Result { Calls = calls, Dom = dom };
            }
            finally
            {
                try { Directory.Delete(temp, true); } catch (IOException) { }
            }
        }
    }
}
