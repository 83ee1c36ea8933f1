// Stands in for JsonData.ValueAsBoolean(), a member LitJson 0.19.0 lacks (added as an extension in LitJson's namespace).
namespace LitJson
{
    public static class JsonDataExtensions
    {
        public static bool ValueAsBoolean(this JsonData data)
        {
            return (bool)data;
        }
    }
}
