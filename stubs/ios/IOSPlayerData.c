/* Stand-in for the iOS app's native side: GetIOSPlayerDataJSON gives the old save as JSON, here
   the text of the file named by IOS_PLAYER_DATA_JSON, or NULL when it is unset or unreadable.
   The text is malloc'd, since .NET frees the string it is handed. */
#include <stdio.h>
#include <stdlib.h>

char *GetIOSPlayerDataJSON(void)
{
    const char *path = getenv("IOS_PLAYER_DATA_JSON");
    FILE *file = path ? fopen(path, "rb") : NULL;
    if (!file) {
        return NULL;
    }
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    char *text = size >= 0 ? malloc(size + 1) : NULL;
    if (text && fread(text, 1, size, file) != (size_t)size) {
        free(text);
        text = NULL;
    }
    fclose(file);
    if (text) {
        text[size] = '\0';
    }
    return text;
}
