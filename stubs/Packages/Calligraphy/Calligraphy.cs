// Stand-in for the Calligraphy font library (CalligraphyConfig, CalligraphyContextWrapper):
// a plain pass-through. The stand-in views draw no fonts, so the configuration is only kept
// and a wrapped context is the context itself.
using Android.Content;

namespace Calligraphy
{
    public class CalligraphyConfig
    {
        static CalligraphyConfig defaultConfig;

        string fontPath;
        int attrId;

        public static void InitDefault(CalligraphyConfig config)
        {
            defaultConfig = config;
        }

        public class Builder
        {
            readonly CalligraphyConfig config = new CalligraphyConfig();

            public Builder SetDefaultFontPath(string fontPath)
            {
                config.fontPath = fontPath;
                return this;
            }

            public Builder SetFontAttrId(int attrId)
            {
                config.attrId = attrId;
                return this;
            }

            public CalligraphyConfig Build()
            {
                return config;
            }
        }
    }

    public static class CalligraphyContextWrapper
    {
        public static Context Wrap(Context context)
        {
            return context;
        }
    }
}
