/*
 * Parses addresses of the form "WELRIFEN:/key=value;key=value" into a key-to-value map, stripping
 * the prefix from the first pair and rejecting the whole address on any malformed or repeated
 * pair.
 */
using System.Collections.Generic;

namespace WELRIFEN
{
    internal class WELRIFENAddress
    {
        Dictionary<string,string> keyValues_;
		string fullAddr_;
        bool isValid_;

        public WELRIFENAddress(string addr)
        {
            SetAddress(addr);
        }

		public string GetAddress()
		{
			return this.fullAddr_;
		}

        public bool SetAddress(string addr)
        {
            // The map is rebuilt on every call, and fullAddr_ is stored even when parsing then
            // fails, leaving isValid_ unchanged.
            this.keyValues_ = new Dictionary<string, string>();

            StringTokenizer tokenizer = new StringTokenizer(addr, ";");
			this.fullAddr_ = addr;
            string keyValue = tokenizer.GetFilteredNextToken("WELRIFEN:/");
            if (ParseKeyValues(keyValue) == false)
                return false;

            // A trailing ';' adds no empty pair, because the last token empties the tokenizer.
            while (tokenizer.HasMoreTokens())
            {
                keyValue = tokenizer.GetNextToken();
                if (ParseKeyValues(keyValue) == false)
                    return false;
            }

            this.isValid_ = true;
            return true;
        }

        public bool ParseKeyValues(string keyValue)
        {
            StringTokenizer tokenizer = new StringTokenizer(keyValue, "=");
            // Exactly one '=' is required: "port=9000" passes, while "port", "a=b=c" and the empty
            // segment from ";;" all fail.
            if (tokenizer.GetTokenCount() != 2)
                return false;

            string key = tokenizer.GetNextToken();
            string value = tokenizer.GetNextToken();
            if (this.keyValues_.ContainsKey(key))
                return false;

            this.keyValues_[key] = value;

            return true;
        }

        public string GetValue(string key)
        {
            string value;
            // A missing key gives null rather than throwing.
            if (!this.keyValues_.TryGetValue(key, out value))
                return null;

            return value;
        }

        public static string GetTransportTypeString(TransportType transportType)
        {
            switch (transportType)
            {
            case TransportType.XTCP:
                return "XTCP";
            }
            return null;
        }

        public bool IsValid()
        {
            return this.isValid_;
        }
    }
}
