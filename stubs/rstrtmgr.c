/*
 * Substituição (stand-in) da rstrtmgr.dll do Windows (Restart Manager), que não existe aqui.
 * Exporta RmStartSession, RmRegisterResources, RmGetList e RmEndSession como ProcessUtil os
 * declara. RmGetList informa os processos que mantêm aberto um arquivo registrado na sessão,
 * procurando-os em /proc/<pid>/fd. As strings chegam com um byte por caractere (CharSet.Auto
 * no Mono em Linux) e os caminhos do Windows têm "\" trocado por "/".
 */
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_BAD_ARGUMENTS 160
#define ERROR_MORE_DATA 234
#define ERROR_MAX_SESSIONS_REACHED 353
#define MAX_SESSOES 64
#define MAX_ARQUIVOS 64
#define RmConsole 5
#define RmStatusRunning 1

typedef struct
{
    int dwProcessId;
    unsigned int dwLowDateTime;
    unsigned int dwHighDateTime;
} RM_UNIQUE_PROCESS;

typedef struct
{
    RM_UNIQUE_PROCESS Process;
    char strAppName[256];
    char strServiceShortName[64];
    int ApplicationType;
    unsigned int AppStatus;
    unsigned int TSSessionId;
    int bRestartable;
} RM_PROCESS_INFO;

typedef struct
{
    int ativa;
    unsigned int total;
    char *arquivos[MAX_ARQUIVOS];
} Sessao;

static Sessao sessoes[MAX_SESSOES];

static Sessao *sessao(unsigned int handle)
{
    return handle < MAX_SESSOES && sessoes[handle].ativa ? &sessoes[handle] : NULL;
}

int RmStartSession(unsigned int *pSessionHandle, int dwSessionFlags, const char *strSessionKey)
{
    for (unsigned int i = 0; i < MAX_SESSOES; i++)
    {
        if (!sessoes[i].ativa)
        {
            sessoes[i].ativa = 1;
            sessoes[i].total = 0;
            *pSessionHandle = i;
            return ERROR_SUCCESS;
        }
    }
    return ERROR_MAX_SESSIONS_REACHED;
}

int RmRegisterResources(unsigned int pSessionHandle, unsigned int nFiles, const char **rgsFilenames,
                        unsigned int nApplications, const RM_UNIQUE_PROCESS *rgApplications,
                        unsigned int nServices, const char **rgsServiceNames)
{
    Sessao *s = sessao(pSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    if (s->total + nFiles > MAX_ARQUIVOS)
        return ERROR_BAD_ARGUMENTS;
    for (unsigned int i = 0; i < nFiles; i++)
    {
        char caminho[PATH_MAX], real[PATH_MAX];
        snprintf(caminho, sizeof caminho, "%s", rgsFilenames[i]);
        for (char *c = caminho; *c; c++)
            if (*c == '\\')
                *c = '/';
        s->arquivos[s->total++] = strdup(realpath(caminho, real) ? real : caminho);
    }
    return ERROR_SUCCESS;
}

/* 1 quando o processo pid mantém aberto algum arquivo da sessão. */
static int usaArquivo(const Sessao *s, const char *pid)
{
    char pasta[64];
    snprintf(pasta, sizeof pasta, "/proc/%s/fd", pid);
    DIR *fds = opendir(pasta);
    if (fds == NULL)
        return 0;
    int achou = 0;
    struct dirent *fd;
    while (!achou && (fd = readdir(fds)) != NULL)
    {
        char link[PATH_MAX], alvo[PATH_MAX];
        snprintf(link, sizeof link, "%s/%s", pasta, fd->d_name);
        ssize_t n = readlink(link, alvo, sizeof alvo - 1);
        if (n <= 0)
            continue;
        alvo[n] = '\0';
        for (unsigned int i = 0; i < s->total && !achou; i++)
            achou = strcmp(alvo, s->arquivos[i]) == 0;
    }
    closedir(fds);
    return achou;
}

int RmGetList(unsigned int dwSessionHandle, unsigned int *pnProcInfoNeeded, unsigned int *pnProcInfo,
              RM_PROCESS_INFO *rgAffectedApps, unsigned int *lpdwRebootReasons)
{
    Sessao *s = sessao(dwSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    DIR *proc = opendir("/proc");
    if (proc == NULL)
        return ERROR_BAD_ARGUMENTS;
    unsigned int total = 0;
    struct dirent *p;
    while ((p = readdir(proc)) != NULL)
    {
        if (p->d_name[0] < '0' || p->d_name[0] > '9' || !usaArquivo(s, p->d_name))
            continue;
        if (rgAffectedApps != NULL && total < *pnProcInfo)
        {
            RM_PROCESS_INFO *info = &rgAffectedApps[total];
            memset(info, 0, sizeof *info);
            info->Process.dwProcessId = atoi(p->d_name);
            char comm[64];
            snprintf(comm, sizeof comm, "/proc/%s/comm", p->d_name);
            FILE *f = fopen(comm, "r");
            if (f != NULL)
            {
                if (fgets(info->strAppName, sizeof info->strAppName, f) != NULL)
                    info->strAppName[strcspn(info->strAppName, "\n")] = '\0';
                fclose(f);
            }
            info->ApplicationType = RmConsole;
            info->AppStatus = RmStatusRunning;
        }
        total++;
    }
    closedir(proc);
    *lpdwRebootReasons = 0;
    *pnProcInfoNeeded = total;
    if (total > *pnProcInfo)
        return ERROR_MORE_DATA;
    *pnProcInfo = total;
    return ERROR_SUCCESS;
}

int RmEndSession(unsigned int pSessionHandle)
{
    Sessao *s = sessao(pSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    for (unsigned int i = 0; i < s->total; i++)
        free(s->arquivos[i]);
    s->ativa = 0;
    s->total = 0;
    return ERROR_SUCCESS;
}
