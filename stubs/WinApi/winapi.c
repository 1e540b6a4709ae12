/*
 * Stand-in natif des appels Windows du compagnon (winspool.drv, shell32.dll, kernel32.dll),
 * relié par les <dllmap> de la configuration du programme. Mêmes signatures que les DllImport
 * de Compagnon.cs (handles entiers, chaînes ANSI) ; l'impression passe par CUPS (libcups).
 */
#include <cups/cups.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NB_IMPRIMANTES 16
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERREUR_CUPS 0x20000001
#define SE_ERR_NOASSOC 31

typedef struct { const char *pDocName; const char *pOutputFile; const char *pDatatype; } DOC_INFO_1;
typedef struct { char *nom; int travail; } imprimante;

static imprimante imprimantes[NB_IMPRIMANTES];
static int derniereErreur;
static char dernierMessage[512];

static int erreur(int code, const char *message)
{
    derniereErreur = code;
    errno = code;   /* lu par Marshal.GetLastWin32Error (SetLastError) */
    snprintf(dernierMessage, sizeof dernierMessage, "%s", message);
    return 0;
}

static imprimante *trouver(int h)
{
    if (h < 1 || h > NB_IMPRIMANTES || imprimantes[h - 1].nom == NULL)
        return NULL;
    return &imprimantes[h - 1];
}

int OpenPrinterA(const char *nom, int *phPrinter, int pDefault)
{
    cups_dest_t *dests, *dest;
    int n = cupsGetDests(&dests), h;
    dest = nom ? cupsGetDest(nom, NULL, n, dests) : NULL;
    cupsFreeDests(n, dests);
    *phPrinter = 0;
    if (dest == NULL)
        return erreur(ERROR_INVALID_PRINTER_NAME, "Le nom de l'imprimante n'est pas valide.");
    for (h = 0; h < NB_IMPRIMANTES && imprimantes[h].nom != NULL; h++)
        ;
    if (h == NB_IMPRIMANTES)
        return erreur(ERROR_INVALID_HANDLE, "Trop d'imprimantes ouvertes.");
    imprimantes[h].nom = strdup(nom);
    imprimantes[h].travail = 0;
    *phPrinter = h + 1;
    return 1;
}

int StartDocPrinterA(int hPrinter, int level, DOC_INFO_1 *docInfo)
{
    imprimante *imp = trouver(hPrinter);
    const char *format;
    if (imp == NULL)
        return erreur(ERROR_INVALID_HANDLE, "Descripteur d'imprimante non valide.");
    format = docInfo->pDatatype && strcmp(docInfo->pDatatype, "RAW") == 0 ? CUPS_FORMAT_RAW : CUPS_FORMAT_AUTO;
    imp->travail = cupsCreateJob(CUPS_HTTP_DEFAULT, imp->nom, docInfo->pDocName ? docInfo->pDocName : "", 0, NULL);
    if (imp->travail == 0 || cupsStartDocument(CUPS_HTTP_DEFAULT, imp->nom, imp->travail, docInfo->pDocName, format, 1) != HTTP_STATUS_CONTINUE)
        return erreur(ERREUR_CUPS, cupsLastErrorString());
    return imp->travail;
}

int WritePrinter(int hPrinter, const char *pBuf, int cdBuf, int *pcWritten)
{
    imprimante *imp = trouver(hPrinter);
    *pcWritten = 0;
    if (imp == NULL || imp->travail == 0)
        return erreur(ERROR_INVALID_HANDLE, "Descripteur d'imprimante non valide.");
    if (cupsWriteRequestData(CUPS_HTTP_DEFAULT, pBuf, cdBuf) != HTTP_STATUS_CONTINUE)
        return erreur(ERREUR_CUPS, cupsLastErrorString());
    *pcWritten = cdBuf;
    return 1;
}

int EndDocPrinter(int hPrinter)
{
    imprimante *imp = trouver(hPrinter);
    if (imp == NULL || imp->travail == 0)
        return erreur(ERROR_INVALID_HANDLE, "Descripteur d'imprimante non valide.");
    imp->travail = 0;
    if (cupsFinishDocument(CUPS_HTTP_DEFAULT, imp->nom) != IPP_STATUS_OK)
        return erreur(ERREUR_CUPS, cupsLastErrorString());
    return 1;
}

int ClosePrinter(int hPrinter)
{
    imprimante *imp = trouver(hPrinter);
    if (imp == NULL)
        return erreur(ERROR_INVALID_HANDLE, "Descripteur d'imprimante non valide.");
    if (imp->travail != 0)
        cupsCancelJob(imp->nom, imp->travail);
    free(imp->nom);
    imp->nom = NULL;
    return 1;
}

/* "print" imprime le fichier sur l'imprimante CUPS par défaut ; plus de 32 en cas de succès. */
int ShellExecuteA(int hwnd, const char *operation, const char *fichier, const char *parametres, const char *dossier, int affichage)
{
    const char *defaut;
    char chemin[4096], *c;
    if (operation == NULL || strcmp(operation, "print") != 0)
        return erreur(SE_ERR_NOASSOC, "Aucune application associée à cette opération."), SE_ERR_NOASSOC;
    /* Le compagnon écrit les chemins avec des barres obliques inverses. */
    snprintf(chemin, sizeof chemin, "%s", fichier ? fichier : "");
    for (c = chemin; *c; c++)
        if (*c == '\\')
            *c = '/';
    if (access(chemin, R_OK) != 0)
        return erreur(ERROR_FILE_NOT_FOUND, "Le fichier spécifié est introuvable."), ERROR_FILE_NOT_FOUND;
    defaut = cupsGetDefault();
    if (defaut == NULL || cupsPrintFile(defaut, chemin, chemin, 0, NULL) == 0)
        return erreur(ERREUR_CUPS, cupsLastErrorString()), SE_ERR_NOASSOC;
    return 42;
}

int FormatMessageA(int flags, int source, int idMessage, int langue, char *tampon, int taille, int arguments)
{
    if (idMessage == derniereErreur)
        snprintf(tampon, taille, "%s", dernierMessage);
    else
        snprintf(tampon, taille, "Erreur %d.", idMessage);
    return (int)strlen(tampon);
}
