/*
 * Stand-in for Windows' kernel32 on systems without it. It holds only
 * GetPrivateProfileString, the one call that Settings makes, and reads the INI
 * file anew on every call.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Cuts white space from both ends of text, in place. */
static char *trim(char *text)
{
    char *end;
    while (isspace((unsigned char)*text))
    {
        text++;
    }
    end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1]))
    {
        end--;
    }
    *end = '\0';
    return text;
}

/* Copies value into retVal, cut to size - 1 characters and ended by a null. */
static int copy_value(const char *value, char *retVal, int size)
{
    int length = (int)strlen(value);
    if (size <= 0)
    {
        return 0;
    }
    if (length > size - 1)
    {
        length = size - 1;
    }
    memcpy(retVal, value, length);
    retVal[length] = '\0';
    return length;
}

/* Finds key in [section] of the file at filePath; where any of them is missing, def is copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char line[4096];
    int inSection = 0;
    FILE *file = fopen(filePath, "r");
    if (file == NULL)
    {
        return copy_value(def, retVal, size);
    }
    while (fgets(line, sizeof line, file) != NULL)
    {
        char *text = trim(line);
        char *separator;
        if (*text == ';')
        {
            continue;
        }
        if (*text == '[')
        {
            separator = strchr(text, ']');
            if (separator != NULL)
            {
                *separator = '\0';
                inSection = strcasecmp(trim(text + 1), section) == 0;
            }
            continue;
        }
        separator = strchr(text, '=');
        if (inSection && separator != NULL)
        {
            *separator = '\0';
            if (strcasecmp(trim(text), key) == 0)
            {
                fclose(file);
                return copy_value(trim(separator + 1), retVal, size);
            }
        }
    }
    fclose(file);
    return copy_value(def, retVal, size);
}
