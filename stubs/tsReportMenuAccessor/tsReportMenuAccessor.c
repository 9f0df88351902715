/*
 * Stand-in for the accounting host's native report menu library, tsReportMenuAccessor.dll (built
 * as libtsReportMenuAccessor.dll.so, the name .NET probes on Linux). It logs an operator in
 * against $TSPATH_ROOT/Shared/Users.tsv, keeps one open data folder, lists that folder's files by
 * extension and looks file types up in $TSPATH_ROOT/Shared/FileTypes.tsv. Every text it returns is
 * allocated; FreeTChar frees it.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define MAX_COLUMNS 32

static char *open_folder = NULL;

static char *copy_text(const char *text)
{
    char *copy = malloc(strlen(text) + 1);
    strcpy(copy, text);
    return copy;
}

/* Splits a line of a host table on tabs, in place. */
static int split(char *line, char **fields)
{
    int count = 0;
    line[strcspn(line, "\r\n")] = '\0';
    fields[count++] = line;
    for (char *tab = strchr(line, '\t'); tab && count < MAX_COLUMNS; tab = strchr(tab + 1, '\t'))
    {
        *tab = '\0';
        fields[count++] = tab + 1;
    }
    return count;
}

static int column(char **header, int count, const char *name)
{
    for (int i = 0; i < count; i++)
        if (strcmp(header[i], name) == 0)
            return i;
    return -1;
}

/*
 * Finds the row of $TSPATH_ROOT/Shared/<table> whose column key_column equals key (case ignored)
 * and copies its value of column wanted into value. Returns 1 when there is such a row.
 */
static int lookup(const char *table, const char *key_column, const char *key, const char *wanted,
                  char *value, size_t size)
{
    const char *root = getenv("TSPATH_ROOT");
    char path[4096], header_line[4096], line[4096];
    char *header[MAX_COLUMNS], *fields[MAX_COLUMNS];
    int found = 0;

    snprintf(path, sizeof path, "%s/Shared/%s", (root && *root) ? root : ".", table);
    FILE *file = fopen(path, "r");
    if (!file)
        return 0;
    if (fgets(header_line, sizeof header_line, file))
    {
        int columns = split(header_line, header);
        int key_index = column(header, columns, key_column), wanted_index = column(header, columns, wanted);
        while (!found && key_index >= 0 && wanted_index >= 0 && fgets(line, sizeof line, file))
        {
            int count = split(line, fields);
            if (key_index < count && wanted_index < count && strcasecmp(fields[key_index], key) == 0)
            {
                snprintf(value, size, "%s", fields[wanted_index]);
                found = 1;
            }
        }
    }
    fclose(file);
    return found;
}

static int is_directory(const char *path)
{
    struct stat info;
    return path && stat(path, &info) == 0 && S_ISDIR(info.st_mode);
}

unsigned char LoginOperator(const char *username, const char *password)
{
    char stored[1024], status[64];
    return username && password &&
           lookup("Users.tsv", "User", username, "Password", stored, sizeof stored) &&
           lookup("Users.tsv", "User", username, "Status", status, sizeof status) &&
           strcmp(stored, password) == 0 && strcmp(status, "Active") == 0;
}

unsigned char LogoutOperator(void)
{
    return 1;
}

unsigned char EstablishDataConnection(const char *dataFolderPath, const char *username, const char *password)
{
    if (!LoginOperator(username, password) || !is_directory(dataFolderPath))
        return 0;
    free(open_folder);
    open_folder = copy_text(dataFolderPath);
    return 1;
}

unsigned char TerminateDataConnection(void)
{
    free(open_folder);
    open_folder = NULL;
    return 1;
}

/*
 * The names, without extension, of the open folder's files with that extension whose name starts
 * with code (case ignored), joined by '|'. Returns how many there are; with none, *errors tells why.
 */
static int list_files(const char *extension, const char *code, char **names, char **errors)
{
    DIR *folder = open_folder ? opendir(open_folder) : NULL;
    size_t length = 0;
    int count = 0;
    char message[4200];

    *names = NULL;
    *errors = NULL;
    if (!folder)
    {
        *errors = copy_text("No data folder is open.");
        return 0;
    }
    for (struct dirent *entry = readdir(folder); entry; entry = readdir(folder))
    {
        const char *dot = strrchr(entry->d_name, '.');
        size_t name_length = dot ? (size_t)(dot - entry->d_name) : 0;
        if (name_length == 0 || strcasecmp(dot + 1, extension) != 0 ||
            (code && strncasecmp(entry->d_name, code, strlen(code)) != 0))
            continue;
        *names = realloc(*names, length + name_length + 2);
        if (count++ > 0)
            (*names)[length++] = '|';
        memcpy(*names + length, entry->d_name, name_length);
        length += name_length;
        (*names)[length] = '\0';
    }
    closedir(folder);
    if (count == 0)
    {
        snprintf(message, sizeof message, "No %s file was found in %s.", extension, open_folder);
        *errors = copy_text(message);
    }
    return count;
}

void GetFileNamesForFileExtensionAndCode(const char *fileExtension, const char *fileCode, char **fileNames,
                                         char **fileErrors)
{
    list_files(fileExtension, fileCode ? fileCode : "", fileNames, fileErrors);
}

void GetDefaultFileNamesForFileExtension(const char *fileExtension, char **fileNames, char **fileErrors)
{
    list_files(fileExtension, NULL, fileNames, fileErrors);
}

unsigned char GetAskFileForFileExtension(const char *fileExtension)
{
    char *names, *errors;
    int count = list_files(fileExtension, NULL, &names, &errors);
    free(names);
    free(errors);
    return count > 1;
}

void GetFileLocationForFileExtension(const char *fileExtension, char **fileLocation)
{
    *fileLocation = open_folder ? copy_text(open_folder) : NULL;
}

void GetFileDescriptorForFileExtension(const char *fileExtension, char **fileDescriptor)
{
    char descriptor[1024];
    *fileDescriptor = lookup("FileTypes.tsv", "Extension", fileExtension, "Descriptor", descriptor, sizeof descriptor)
                          ? copy_text(descriptor)
                          : NULL;
}

void FreeTChar(char **text)
{
    free(*text);
    *text = NULL;
}
