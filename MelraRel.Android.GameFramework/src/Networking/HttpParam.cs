namespace MelraRel.Android.GameFramework.Networking
{
    /// <summary>
    /// One form parameter of a GameServiceRequest.
    /// </summary>
    public class HttpParam
    {
        public HttpParam(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
