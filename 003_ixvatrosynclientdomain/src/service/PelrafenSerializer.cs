/*
 * Lets RestSharp turn request bodies into JSON through Json.NET, reporting application/json as its
 * content type.
 */
using RestSharp.Serializers;
using Newtonsoft.Json;


namespace ixvatro.synclient.domain.service
{
    public class PelrafenSerializer:ISerializer
    { 
        public PelrafenSerializer(){
            this.ContentType = "application/json";
        }

        public string Serialize(object obj)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Both settings drop members from the output: nulls and default values such as 0 or
            // false are omitted, so a field set to 0 or false is sent as absent.
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.DefaultValueHandling = DefaultValueHandling.Ignore;
         
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// RootElement, Namespace and DateFormat are only stored; Serialize does not read them.
        /// </summary>
        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string DateFormat { get; set; }

        public string ContentType { get; set; }
    }
}
