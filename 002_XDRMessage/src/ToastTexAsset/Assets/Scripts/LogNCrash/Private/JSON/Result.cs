/*
 * Carries a success flag, a numeric code and a message reported back from native code. The
 * constructor sets all three, and they can be read through the public fields or the getter-only
 * properties.
 */
namespace Toast.LogNCrash.Implementation
{
    /// <summary>
    /// For Information from Native
    /// </summary>
    public class Result 
    {
        public bool isSuccessful;
        public int resultCode;
        public string resultString;

        public Result(bool isSuccessful, int resultCode, string resultString)
        {
            this.isSuccessful = isSuccessful;
            this.resultCode = resultCode;
            this.resultString = resultString;
        }

        public bool IsSuccessful 
        {
            get 
            {
                return isSuccessful;
            }
        }

        public int ResultCode
        {
            get 
            {
                return resultCode;
            }
        }

        public string ResultString
        {
            get 
            {
                return resultString;
            }
        }

        /// <summary>
        /// Builds one line, for example "isSuccessful=True, resultCode=0, resultString=OK"; a null
        /// resultString adds nothing after its "=".
        /// </summary>
        public override string ToString()
        {  
            return "isSuccessful=" + this.isSuccessful + 
                   ", resultCode=" + this.resultCode +
                   ", resultString=" + this.resultString;   
        }
    }
}
