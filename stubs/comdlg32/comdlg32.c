/* Stand-in for the Windows file dialog (comdlg32's GetOpenFileName): not the real dialog. It opens
 * no window; the file that the environment variable COMDLG32_FILE names is taken as the user's
 * choice and written into the OPENFILENAME's file buffer (TRUE). Without it, or when the buffer is
 * too small, or the structure's size is not this one, it answers FALSE, as a cancelled dialog.
 * OpenFileDialog (src/CutPicture.cs) calls it through DllImport("Comdlg32.dll"); on Linux the
 * runtime finds it as Comdlg32.dll.so beside the program. Strings are UTF-8 (CharSet.Auto). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    uint32_t lStructSize;
    void *hwndOwner;
    void *hInstance;
    const char *lpstrFilter;
    char *lpstrCustomFilter;
    uint32_t nMaxCustFilter;
    uint32_t nFilterIndex;
    char *lpstrFile;
    uint32_t nMaxFile;
    char *lpstrFileTitle;
    uint32_t nMaxFileTitle;
    const char *lpstrInitialDir;
    const char *lpstrTitle;
    uint32_t Flags;
    uint16_t nFileOffset;
    uint16_t nFileExtension;
    const char *lpstrDefExt;
    intptr_t lCustData;
    void *lpfnHook;
    const char *lpTemplateName;
    void *pvReserved;
    uint32_t dwReserved;
    uint32_t FlagsEx;
} OPENFILENAME;

int GetOpenFileName(OPENFILENAME *ofn)
{
    const char *chosen = getenv("COMDLG32_FILE");
    if (ofn == NULL || ofn->lStructSize != sizeof(OPENFILENAME) || chosen == NULL || *chosen == '\0')
        return 0;
    size_t length = strlen(chosen);
    if (ofn->lpstrFile == NULL || length + 1 > ofn->nMaxFile)
        return 0;
    memcpy(ofn->lpstrFile, chosen, length + 1);
    return 1;
}
