/*
 * Provides shared text helpers: URL and location detection, HTML entity decoding, and extraction
 * of @-mentioned user names. The static constructor builds every regex and the entity table once,
 * before any member is used, and nothing writes to them after that. ReplaceHTMLEntities chains the
 * named-entity regex, the table and the numeric regex, so named references are first rewritten as
 * numeric ones and then all numeric references are decoded together. The URL and location helpers
 * each expose their regex and a yes/no test built on the same instance. The string overload of
 * MentionedUsers builds on the list overload, which collects names, removes case-insensitive
 * duplicates and drops the current user.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Twaddle.Interface;
using System.Collections.Generic;

namespace Twaddle.Common.Utilities
{
    /// <summary>
    /// Text helpers for entities, links, locations and mentions, with regexes built once in the
    /// static constructor.
    /// </summary>
    public static class Text
    {
        #region Regular expression strings

        /// <summary>
        /// Group 1 holds the whole match and group 2 the scheme. The scheme must be followed by a
        /// colon and at least one pair of forward slashes or one pair of backslashes. The rest runs
        /// until the first character outside the class, so a space or a quote ends the match.
        /// </summary>
        const string kRegExURL = @"((https?|ftp|gopher|telnet|file|notes|ms-help):((//)|(\\\\))+[\w\d:#@%/;$()~_?\+-=\\\.&]*)";
        /// <summary>
        /// Matches "L:" followed by two decimals separated by a comma; each number needs a digit
        /// and a dot, so "L: 51.5,-0.12" matches but "L: 51,0" does not.
        /// </summary>
        const string kRegExLocation = @"L:\s{0,}([\-\+]?\s{0,}[0-9]+\.[0-9]{0,})\s{0,},\s{0,}([\s\-\+]?[0-9]+\.[0-9]{0,})"; 

        #endregion

        #region Member variables

        /// <summary>
        /// Shared by HasURL and URLRegEx, so both always apply the same pattern.
        /// </summary>
        private static Regex fRegExUrl;
        /// <summary>
        /// Shared by HasLocation and LocationRegEx in the same way.
        /// </summary>
        private static Regex fRegExLocation;

        /// <summary>
        /// Keys are whole named references, ampersand and semicolon included, and values are
        /// numeric references. The default comparer is case-sensitive, so "&amp;Agrave;" and
        /// "&amp;agrave;" are separate keys, and "&amp;AMP;" finds no entry.
        /// </summary>
        private static Dictionary<string, string> fHTMLEntity;
        /// <summary>
        /// Allows one to four characters, so a five-digit reference such as "&amp;#10003;" never
        /// matches and is left in the text. Matching is case-sensitive, so upper-case hex letters
        /// do not match either.
        /// </summary>
        private static Regex fRegExEntity;
        /// <summary>
        /// Needs at least two letters or digits between the ampersand and the semicolon, so
        /// "&amp;lt;" matches. Numeric references never match because '#' is outside the class.
        /// </summary>
        private static Regex fRegExNamedEntity; 
        
        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first access to any static member. If it threw, the type would
        /// fail to initialise, and every later use of Text would throw TypeInitializationException.
        /// </summary>
        static Text()
        {
            // Compiled makes construction slower but later matching faster; this cost is paid only
            // once, here.
            fRegExUrl = new Regex(kRegExURL, RegexOptions.Compiled);
            fRegExLocation = new Regex(kRegExLocation, RegexOptions.Compiled);

            fHTMLEntity = new Dictionary<string, string>();
            // Numeric entities are read as decimal by int.Parse, so a reference with a hex letter
            // that matches here makes ReplaceHTMLEntities throw.
            fRegExEntity = new Regex(@"\&\#([0-9a-f]{1,4})\;", RegexOptions.Compiled);
            // Any named entity is matched; only those listed in the table are replaced, and the
            // rest are left as they are.
            fRegExNamedEntity = new Regex(@"\&[a-zA-Z0-9]{2,}\;", RegexOptions.Compiled);

            // Named entities map to decimal numeric references, so one pass over numeric
            // references turns both kinds into characters.
            fHTMLEntity["&nbsp;"] = "&#160;";
            fHTMLEntity["&iexcl;"] = "&#161;";
            fHTMLEntity["&cent;"] = "&#162;";
            fHTMLEntity["&pound;"] = "&#163;";
            fHTMLEntity["&curren;"] = "&#164;";
            fHTMLEntity["&yen;"] = "&#165;";
            fHTMLEntity["&brvbar;"] = "&#166;";
            fHTMLEntity["&sect;"] = "&#167;";
            fHTMLEntity["&uml;"] = "&#168;";
            fHTMLEntity["&copy;"] = "&#169;";
            fHTMLEntity["&ordf;"] = "&#170;";
            fHTMLEntity["&laquo;"] = "&#171;";
            fHTMLEntity["&not;"] = "&#172;";
            fHTMLEntity["&shy;"] = "&#173;";
            fHTMLEntity["&reg;"] = "&#174;";
            fHTMLEntity["&macr;"] = "&#175;";
            fHTMLEntity["&deg;"] = "&#176;";
            fHTMLEntity["&plusmn;"] = "&#177;";
            fHTMLEntity["&sup2;"] = "&#178;";
            fHTMLEntity["&sup3;"] = "&#179;";
            fHTMLEntity["&acute;"] = "&#180;";
            fHTMLEntity["&micro;"] = "&#181;";
            fHTMLEntity["&para;"] = "&#182;";
            fHTMLEntity["&middot;"] = "&#183;";
            fHTMLEntity["&cedil;"] = "&#184;";
            fHTMLEntity["&sup1;"] = "&#185;";
            fHTMLEntity["&ordm;"] = "&#186;";
            fHTMLEntity["&raquo;"] = "&#187;";
            fHTMLEntity["&frac14;"] = "&#188;";
            fHTMLEntity["&frac12;"] = "&#189;";
            fHTMLEntity["&frac34;"] = "&#190;";
            fHTMLEntity["&iquest;"] = "&#191;";
            fHTMLEntity["&Agrave;"] = "&#192;";
            fHTMLEntity["&Aacute;"] = "&#193;";
            fHTMLEntity["&Acirc;"] = "&#194;";
            fHTMLEntity["&Atilde;"] = "&#195;";
            fHTMLEntity["&Auml;"] = "&#196;";
            fHTMLEntity["&Aring;"] = "&#197;";
            fHTMLEntity["&AElig;"] = "&#198;";
            fHTMLEntity["&Ccedil;"] = "&#199;";
            fHTMLEntity["&Egrave;"] = "&#200;";
            fHTMLEntity["&Eacute;"] = "&#201;";
            fHTMLEntity["&Ecirc;"] = "&#202;";
            fHTMLEntity["&Euml;"] = "&#203;";
            fHTMLEntity["&Igrave;"] = "&#204;";
            fHTMLEntity["&Iacute;"] = "&#205;";
            fHTMLEntity["&Icirc;"] = "&#206;";
            fHTMLEntity["&Iuml;"] = "&#207;";
            fHTMLEntity["&ETH;"] = "&#208;";
            fHTMLEntity["&Ntilde;"] = "&#209;";
            fHTMLEntity["&Ograve;"] = "&#210;";
            fHTMLEntity["&Oacute;"] = "&#211;";
            fHTMLEntity["&Ocirc;"] = "&#212;";
            fHTMLEntity["&Otilde;"] = "&#213;";
            fHTMLEntity["&Ouml;"] = "&#214;";
            fHTMLEntity["&times;"] = "&#215;";
            fHTMLEntity["&Oslash;"] = "&#216;";
            fHTMLEntity["&Ugrave;"] = "&#217;";
            fHTMLEntity["&Uacute;"] = "&#218;";
            fHTMLEntity["&Ucirc;"] = "&#219;";
            fHTMLEntity["&Uuml;"] = "&#220;";
            fHTMLEntity["&Yacute;"] = "&#221;";
            fHTMLEntity["&THORN;"] = "&#222;";
            fHTMLEntity["&szlig;"] = "&#223;";
            fHTMLEntity["&agrave;"] = "&#224;";
            fHTMLEntity["&aacute;"] = "&#225;";
            fHTMLEntity["&acirc;"] = "&#226;";
            fHTMLEntity["&atilde;"] = "&#227;";
            fHTMLEntity["&auml;"] = "&#228;";
            fHTMLEntity["&aring;"] = "&#229;";
            fHTMLEntity["&aelig;"] = "&#230;";
            fHTMLEntity["&ccedil;"] = "&#231;";
            fHTMLEntity["&egrave;"] = "&#232;";
            fHTMLEntity["&eacute;"] = "&#233;";
            fHTMLEntity["&ecirc;"] = "&#234;";
            fHTMLEntity["&euml;"] = "&#235;";
            fHTMLEntity["&igrave;"] = "&#236;";
            fHTMLEntity["&iacute;"] = "&#237;";
            fHTMLEntity["&icirc;"] = "&#238;";
            fHTMLEntity["&iuml;"] = "&#239;";
            fHTMLEntity["&eth;"] = "&#240;";
            fHTMLEntity["&ntilde;"] = "&#241;";
            fHTMLEntity["&ograve;"] = "&#242;";
            fHTMLEntity["&oacute;"] = "&#243;";
            fHTMLEntity["&ocirc;"] = "&#244;";
            fHTMLEntity["&otilde;"] = "&#245;";
            fHTMLEntity["&ouml;"] = "&#246;";
            fHTMLEntity["&divide;"] = "&#247;";
            fHTMLEntity["&oslash;"] = "&#248;";
            fHTMLEntity["&ugrave;"] = "&#249;";
            fHTMLEntity["&uacute;"] = "&#250;";
            fHTMLEntity["&ucirc;"] = "&#251;";
            fHTMLEntity["&uuml;"] = "&#252;";
            fHTMLEntity["&yacute;"] = "&#253;";
            fHTMLEntity["&thorn;"] = "&#254;";
            fHTMLEntity["&yuml;"] = "&#255;";
            fHTMLEntity["&fnof;"] = "&#402;";
            fHTMLEntity["&Alpha;"] = "&#913;";
            fHTMLEntity["&Beta;"] = "&#914;";
            fHTMLEntity["&Gamma;"] = "&#915;";
            fHTMLEntity["&Delta;"] = "&#916;";
            fHTMLEntity["&Epsilon;"] = "&#917;";
            fHTMLEntity["&Zeta;"] = "&#918;";
            fHTMLEntity["&Eta;"] = "&#919;";
            fHTMLEntity["&Theta;"] = "&#920;";
            fHTMLEntity["&Iota;"] = "&#921;";
            fHTMLEntity["&Kappa;"] = "&#922;";
            fHTMLEntity["&Lambda;"] = "&#923;";
            fHTMLEntity["&Mu;"] = "&#924;";
            fHTMLEntity["&Nu;"] = "&#925;";
            fHTMLEntity["&Xi;"] = "&#926;";
            fHTMLEntity["&Omicron;"] = "&#927;";
            fHTMLEntity["&Pi;"] = "&#928;";
            fHTMLEntity["&Rho;"] = "&#929;";
            fHTMLEntity["&Sigma;"] = "&#931;";
            fHTMLEntity["&Tau;"] = "&#932;";
            fHTMLEntity["&Upsilon;"] = "&#933;";
            fHTMLEntity["&Phi;"] = "&#934;";
            fHTMLEntity["&Chi;"] = "&#935;";
            fHTMLEntity["&Psi;"] = "&#936;";
            fHTMLEntity["&Omega;"] = "&#937;";
            fHTMLEntity["&alpha;"] = "&#945;";
            fHTMLEntity["&beta;"] = "&#946;";
            fHTMLEntity["&gamma;"] = "&#947;";
            fHTMLEntity["&delta;"] = "&#948;";
            fHTMLEntity["&epsilon;"] = "&#949;";
            fHTMLEntity["&zeta;"] = "&#950;";
            fHTMLEntity["&eta;"] = "&#951;";
            fHTMLEntity["&theta;"] = "&#952;";
            fHTMLEntity["&iota;"] = "&#953;";
            fHTMLEntity["&kappa;"] = "&#954;";
            fHTMLEntity["&lambda;"] = "&#955;";
            fHTMLEntity["&mu;"] = "&#956;";
            fHTMLEntity["&nu;"] = "&#957;";
            fHTMLEntity["&xi;"] = "&#958;";
            fHTMLEntity["&omicron;"] = "&#959;";
            fHTMLEntity["&pi;"] = "&#960;";
            fHTMLEntity["&rho;"] = "&#961;";
            fHTMLEntity["&sigmaf;"] = "&#962;";
            fHTMLEntity["&sigma;"] = "&#963;";
            fHTMLEntity["&tau;"] = "&#964;";
            fHTMLEntity["&upsilon;"] = "&#965;";
            fHTMLEntity["&phi;"] = "&#966;";
            fHTMLEntity["&chi;"] = "&#967;";
            fHTMLEntity["&psi;"] = "&#968;";
            fHTMLEntity["&omega;"] = "&#969;";
            fHTMLEntity["&thetasym;"] = "&#977;";
            fHTMLEntity["&upsih;"] = "&#978;";
            fHTMLEntity["&piv;"] = "&#982;";
            fHTMLEntity["&bull;"] = "&#8226;";
            fHTMLEntity["&hellip;"] = "&#8230;";
            fHTMLEntity["&prime;"] = "&#8242;";
            fHTMLEntity["&Prime;"] = "&#8243;";
            fHTMLEntity["&oline;"] = "&#8254;";
            fHTMLEntity["&frasl;"] = "&#8260;";
            fHTMLEntity["&weierp;"] = "&#8472;";
            fHTMLEntity["&image;"] = "&#8465;";
            fHTMLEntity["&real;"] = "&#8476;";
            fHTMLEntity["&trade;"] = "&#8482;";
            fHTMLEntity["&alefsym;"] = "&#8501;";
            fHTMLEntity["&larr;"] = "&#8592;";
            fHTMLEntity["&uarr;"] = "&#8593;";
            fHTMLEntity["&rarr;"] = "&#8594;";
            fHTMLEntity["&darr;"] = "&#8595;";
            fHTMLEntity["&harr;"] = "&#8596;";
            fHTMLEntity["&crarr;"] = "&#8629;";
            fHTMLEntity["&lArr;"] = "&#8656;";
            fHTMLEntity["&uArr;"] = "&#8657;";
            fHTMLEntity["&rArr;"] = "&#8658;";
            fHTMLEntity["&dArr;"] = "&#8659;";
            fHTMLEntity["&hArr;"] = "&#8660;";
            fHTMLEntity["&forall;"] = "&#8704;";
            fHTMLEntity["&part;"] = "&#8706;";
            fHTMLEntity["&exist;"] = "&#8707;";
            fHTMLEntity["&empty;"] = "&#8709;";
            fHTMLEntity["&nabla;"] = "&#8711;";
            fHTMLEntity["&isin;"] = "&#8712;";
            fHTMLEntity["&notin;"] = "&#8713;";
            fHTMLEntity["&ni;"] = "&#8715;";
            fHTMLEntity["&prod;"] = "&#8719;";
            fHTMLEntity["&sum;"] = "&#8721;";
            fHTMLEntity["&minus;"] = "&#8722;";
            fHTMLEntity["&lowast;"] = "&#8727;";
            fHTMLEntity["&radic;"] = "&#8730;";
            fHTMLEntity["&prop;"] = "&#8733;";
            fHTMLEntity["&infin;"] = "&#8734;";
            fHTMLEntity["&ang;"] = "&#8736;";
            fHTMLEntity["&and;"] = "&#8743;";
            fHTMLEntity["&or;"] = "&#8744;";
            fHTMLEntity["&cap;"] = "&#8745;";
            fHTMLEntity["&cup;"] = "&#8746;";
            fHTMLEntity["&int;"] = "&#8747;";
            fHTMLEntity["&there4;"] = "&#8756;";
            fHTMLEntity["&sim;"] = "&#8764;";
            fHTMLEntity["&cong;"] = "&#8773;";
            fHTMLEntity["&asymp;"] = "&#8776;";
            fHTMLEntity["&ne;"] = "&#8800;";
            fHTMLEntity["&equiv;"] = "&#8801;";
            fHTMLEntity["&le;"] = "&#8804;";
            fHTMLEntity["&ge;"] = "&#8805;";
            fHTMLEntity["&sub;"] = "&#8834;";
            fHTMLEntity["&sup;"] = "&#8835;";
            fHTMLEntity["&nsub;"] = "&#8836;";
            fHTMLEntity["&sube;"] = "&#8838;";
            fHTMLEntity["&supe;"] = "&#8839;";
            fHTMLEntity["&oplus;"] = "&#8853;";
            fHTMLEntity["&otimes;"] = "&#8855;";
            fHTMLEntity["&perp;"] = "&#8869;";
            fHTMLEntity["&sdot;"] = "&#8901;";
            fHTMLEntity["&lceil;"] = "&#8968;";
            fHTMLEntity["&rceil;"] = "&#8969;";
            fHTMLEntity["&lfloor;"] = "&#8970;";
            fHTMLEntity["&rfloor;"] = "&#8971;";
            fHTMLEntity["&lang;"] = "&#9001;";
            fHTMLEntity["&rang;"] = "&#9002;";
            fHTMLEntity["&loz;"] = "&#9674;";
            fHTMLEntity["&spades;"] = "&#9824;";
            fHTMLEntity["&clubs;"] = "&#9827;";
            fHTMLEntity["&hearts;"] = "&#9829;";
            fHTMLEntity["&diams;"] = "&#9830;";
            // These four entries decode to quote, ampersand, less-than and greater-than. The
            // output of ReplaceHTMLEntities can therefore contain raw markup characters even when
            // the input had none.
            fHTMLEntity["&quot;"] = "&#34;";
            fHTMLEntity["&amp;"] = "&#38;";
            fHTMLEntity["&lt;"] = "&#60;";
            fHTMLEntity["&gt;"] = "&#62;";
            fHTMLEntity["&OElig;"] = "&#338;";
            fHTMLEntity["&oelig;"] = "&#339;";
            fHTMLEntity["&Scaron;"] = "&#352;";
            fHTMLEntity["&scaron;"] = "&#353;";
            fHTMLEntity["&Yuml;"] = "&#376;";
            fHTMLEntity["&circ;"] = "&#710;";
            fHTMLEntity["&tilde;"] = "&#732;";
            fHTMLEntity["&ensp;"] = "&#8194;";
            fHTMLEntity["&emsp;"] = "&#8195;";
            fHTMLEntity["&thinsp;"] = "&#8201;";
            fHTMLEntity["&zwnj;"] = "&#8204;";
            fHTMLEntity["&zwj;"] = "&#8205;";
            fHTMLEntity["&lrm;"] = "&#8206;";
            fHTMLEntity["&rlm;"] = "&#8207;";
            fHTMLEntity["&ndash;"] = "&#8211;";
            fHTMLEntity["&mdash;"] = "&#8212;";
            fHTMLEntity["&lsquo;"] = "&#8216;";
            fHTMLEntity["&rsquo;"] = "&#8217;";
            fHTMLEntity["&sbquo;"] = "&#8218;";
            fHTMLEntity["&ldquo;"] = "&#8220;";
            fHTMLEntity["&rdquo;"] = "&#8221;";
            fHTMLEntity["&bdquo;"] = "&#8222;";
            fHTMLEntity["&dagger;"] = "&#8224;";
            fHTMLEntity["&Dagger;"] = "&#8225;";
            fHTMLEntity["&permil;"] = "&#8240;";
            fHTMLEntity["&lsaquo;"] = "&#8249;";
            fHTMLEntity["&rsaquo;"] = "&#8250;";
        } 
        
        #endregion

        #region Methods

        #region URL

        /// <summary>
        /// Returns the same shared instance on every call, not a new one, so callers that need
        /// match positions or groups use exactly the pattern HasURL tests.
        /// </summary>
        public static Regex URLRegEx
        {
            get
            {
                return fRegExUrl;
            }
        }

        /// <summary>
        /// True when any part of the text matches, because the pattern has no anchors. A null text
        /// makes IsMatch throw.
        /// </summary>
        public static bool HasURL(string text)
        {
            return fRegExUrl.IsMatch(text);
        }

        /// <summary>
        /// Runs in two passes: named entities first become numeric references, then every numeric
        /// reference becomes its character. For example, "&amp;amp;lt;" becomes "&amp;#38;lt;" and
        /// then "&amp;lt;", not "&lt;".
        /// </summary>
        public static string ReplaceHTMLEntities(string text)
        {
            string decoded = text;
            // The matches are collected from the text as it was before any replacement. Replace
            // changes every occurrence at once, so when an entity repeats, its later matches find
            // nothing left to replace, which does no harm.
            MatchCollection matches = fRegExNamedEntity.Matches(decoded);
            foreach (Match match in matches)
            {
                string replacement;
                // A name missing from the table leaves its text untouched. The numeric pass below
                // cannot match it, so it reaches the output unchanged.
                if (fHTMLEntity.TryGetValue(match.Value, out replacement))
                    decoded = decoded.Replace(match.Value, replacement);
            }

            // Scans again after the first pass, so numeric references produced from named ones are
            // decoded too. For example, "&lt;" becomes "&#60;" in the first pass and "<" here.
            matches = fRegExEntity.Matches(decoded);
            foreach (Match match in matches)
            {
                // The cast to char keeps only the low 16 bits of the parsed number; all four-digit
                // decimal values fit.
                decoded = decoded.Replace(match.Value, new String((char)int.Parse(match.Groups[1].Value), 1));
            }

            // A null input never gets this far, because Matches at the start of the method throws
            // on null.
            return decoded;
        } 

        #endregion

        #region Location

        /// <summary>
        /// Group 1 may contain spaces between the sign and the digits, but group 2 may not. For
        /// example, "L: - 51.5,0.1" gives group 1 "- 51.5" and group 2 "0.1", so group 1 needs its
        /// spaces removed before it reads as a number. The match is case-sensitive, so "l:" is not
        /// recognised.
        /// </summary>
        public static Regex LocationRegEx
        {
            get
            {
                return fRegExLocation;
            }
        }

        /// <summary>
        /// The pattern has no anchors, so a location anywhere in the text counts, not only at the
        /// start.
        /// </summary>
        public static bool HasLocation(string text)
        {
            return fRegExLocation.IsMatch(text);
        }

        #endregion

        #region Mentions

        /// <summary>
        /// Returns names in the order they first appear. A new, uncompiled regex is built on every
        /// call, unlike the fields above.
        /// </summary>
        public static List<string> MentionedUsers(IUserInfo currentUser, string text)
        {
            Regex regex = new Regex("\\@([a-zA-Z0-9_]+)");
            List<string> result = new List<string>();

            for (Match match = regex.Match(text); match != null; match = match.NextMatch())
            {
                // A match that has failed still returns a non-null object, so the loop has to stop
                // on Success rather than on null.
                if (!match.Success) break;

                // The group is not repeated, so its single capture is the same as Groups[1].Value.
                string userName = match.Groups[1].Captures[0].Value;
                CaseInsensitiveComparer comparer = new CaseInsensitiveComparer(userName);

                // Case-insensitive check, so "@Bob" and "@bob" yield only the first spelling seen.
                if (!result.Exists(comparer.Match))
                {
                    result.Add(userName);
                }
            }

            // Removal happens after collection, so every spelling of the current user's name is
            // dropped, not only the first one kept. If currentUser is null, this line throws. The
            // list may come back empty.
            CaseInsensitiveComparer currentNameComparer = new CaseInsensitiveComparer(currentUser.ScreenName);
            result.RemoveAll(currentNameComparer.Match);
            return result;
        }

        /// <summary>
        /// Writes each user mentioned in the text, other than the current user,
        /// between the given prefix and suffix (e.g. html tags).
        /// </summary>
        public static string MentionedUsers(IUserInfo currentUserInfo, string text, string prefix, string suffix)
        {
            // An empty list gives an empty string, so no prefix or suffix is written.
            List<string> users = Text.MentionedUsers(currentUserInfo, text);

            StringBuilder builder = new StringBuilder();
            foreach (string user in users)
            {
                // Entries are joined only by their own prefix and suffix. For example, prefix
                // "<b>" and suffix "</b>" with users bob and ann give "<b>bob</b><b>ann</b>".
                // Names are not escaped, but the mention pattern lets them hold only letters,
                // digits and underscores.
                builder.Append(prefix);
                builder.Append(user);
                builder.Append(suffix);
            }

            return builder.ToString();
        } 
        #endregion

        #endregion
    }
}
