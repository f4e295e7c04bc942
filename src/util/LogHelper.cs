/*
 * Declares an empty class that holds no members or behavior.
 */
using vs.com.dalbero.gardenor.fdr.util;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class LogHelper
    {
    }
}
