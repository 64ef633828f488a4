/*
 * Binds a [Flags] enum argument that arrives as several posted values by OR-ing the numeric value
 * of each defined name into one enum value. BindModel reads the raw values as a string array
 * through GetValue, which also records them in ModelState; every other case goes to
 * DefaultModelBinder.
 */
using System;
using System.Linq;
using System.Web.Mvc;

namespace Nyx.Filters
{
    public class EnumFlagTypeModelBinder : DefaultModelBinder
    {
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
                throw new ArgumentNullException("bindingContext");
            object objectValue;
            if (bindingContext.ValueProvider.ContainsPrefix(bindingContext.ModelName))
            {
                var values = GetValue<string[]>(bindingContext, bindingContext.ModelName);
                // Only two or more values of a FlagsAttribute enum take this path; a single value
                // or a non-flags type uses the default binding.
                if (values.Length > 1 && bindingContext.ModelType.IsEnum && bindingContext.ModelType.IsDefined(typeof(FlagsAttribute), false))
                {
                    long cast = 0;
                    // Names that Enum.IsDefined rejects are skipped: with Read=1 and Write=2, the
                    // values Read, Write and Other give cast 3.
                    foreach (var value in values.Where(v => Enum.IsDefined(bindingContext.ModelType, v)))
                        cast |= Convert.ToInt64(Enum.Parse(bindingContext.ModelType, value));
                    // If every value is skipped, cast stays 0 and the enum's zero value is
                    // returned.
                    objectValue = Enum.Parse(bindingContext.ModelType, cast.ToString());
                }
                else
                {
                    objectValue = base.BindModel(controllerContext, bindingContext);
                }
            }
            else
                objectValue = base.BindModel(controllerContext, bindingContext);

            return objectValue;
        }

        private static T GetValue<T>(ModelBindingContext bindingContext, string key)
        {
            if (bindingContext.ValueProvider.ContainsPrefix(key))
            {
                var valueResult = bindingContext.ValueProvider.GetValue(key);
                if (valueResult != null)
                {
                    bindingContext.ModelState.SetModelValue(key, valueResult);
                    return (T)valueResult.ConvertTo(typeof(T));
                }
            }
            return default(T);
        }
    }
}
