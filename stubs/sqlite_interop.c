/*
 * Stand-in for the native SQLite interop library (SQLite.Interop.dll) of System.Data.SQLite
 * 1.0.115.5, on machines its package has no build for (Linux on Arm64). It exports, under the
 * hashed names that the managed assembly imports, only the entry points that this project's jobs
 * call (../shared/sqlite-interop-entrypoints.tsv), and hands the work on to the system's SQLite.
 * Built by src/DatabaseService.csproj with gcc against libsqlite3-dev where the machine is not x64.
 */
#include <string.h>
#include <sqlite3.h>

#define EXPORT __attribute__((visibility("default")))

/* Text together with its length in bytes. */
static const char *with_length(const char *text, int *len)
{
    *len = text ? (int)strlen(text) : 0;
    return text;
}

/* last_rows_affected(): rows changed by the last statement, as the EF6 provider's SQL expects. */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    (void)argc; (void)argv;
    sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* sqlite3_open_interop */
EXPORT int SIfcfad09d1b0a60ec(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    (void)extFuncs;
    int rc = sqlite3_open_v2(filename, db, flags, vfs);
    if (rc == SQLITE_OK)
        rc = sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, NULL, last_rows_affected, NULL, NULL);
    if (rc != SQLITE_OK)
    {
        sqlite3_close(*db);
        *db = NULL;
    }
    return rc;
}

/* sqlite3_close_interop */
EXPORT int SIa1d7e21a548b910c(sqlite3 *db) { return sqlite3_close_v2(db); }
/* sqlite3_changes_interop */
EXPORT int SI6e6c544c028b2de9(sqlite3 *db) { return sqlite3_changes(db); }
/* sqlite3_errmsg_interop */
EXPORT const char *SI9bf461db9bf83c22(sqlite3 *db, int *len) { return with_length(sqlite3_errmsg(db), len); }

/* sqlite3_prepare_interop: also gives back the unprepared tail and its length. */
EXPORT int SIdca7c218fe9393fb(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **remain, int *nRemain)
{
    int rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, remain);
    *nRemain = *remain ? nBytes - (int)(*remain - sql) : 0;
    return rc;
}

/* sqlite3_finalize_interop */
EXPORT int SIdbbe1b52f304f379(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
/* sqlite3_reset_interop */
EXPORT int SI7a4943591207dd14(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
/* sqlite3_bind_parameter_name_interop */
EXPORT const char *SIa9b758d3ae2e9aea(sqlite3_stmt *stmt, int index, int *len) { return with_length(sqlite3_bind_parameter_name(stmt, index), len); }
/* sqlite3_column_decltype_interop */
EXPORT const char *SI8dd2c969f2a6a31e(sqlite3_stmt *stmt, int index, int *len) { return with_length(sqlite3_column_decltype(stmt, index), len); }
/* sqlite3_column_name_interop */
EXPORT const char *SI64119fb980b7e962(sqlite3_stmt *stmt, int index, int *len) { return with_length(sqlite3_column_name(stmt, index), len); }

/* sqlite3_column_text_interop */
EXPORT const unsigned char *SIe2cb515ade8c0235(sqlite3_stmt *stmt, int index, int *len)
{
    const unsigned char *text = sqlite3_column_text(stmt, index);
    *len = sqlite3_column_bytes(stmt, index);
    return text;
}

/* The rest forward to the SQLite C function of the same name. */
EXPORT int SI00b5de0dbe05adc8(void) { return sqlite3_libversion_number(); }
EXPORT int SI8e33e5864c547f3f(sqlite3 *db, int ms) { return sqlite3_busy_timeout(db, ms); }
EXPORT int SId6deafdcc0c75049(sqlite3_stmt *stmt, int index, const void *value, int n, void (*destructor)(void *)) { return sqlite3_bind_blob(stmt, index, value, n, destructor); }
EXPORT int SIde347320a2d725fa(sqlite3_stmt *stmt, int index, int value) { return sqlite3_bind_int(stmt, index, value); }
EXPORT int SI46481015c7f49c68(sqlite3_stmt *stmt, int index, sqlite3_int64 value) { return sqlite3_bind_int64(stmt, index, value); }
EXPORT int SI2bc16556d60ccfcd(sqlite3_stmt *stmt, int index, const char *value, int n, void (*destructor)(void *)) { return sqlite3_bind_text(stmt, index, value, n, destructor); }
EXPORT int SI31a566678d8c54ab(sqlite3_stmt *stmt) { return sqlite3_bind_parameter_count(stmt); }
EXPORT int SIf8ee6276be88ce12(sqlite3_stmt *stmt) { return sqlite3_column_count(stmt); }
EXPORT int SI9c6d7cd7b7d38055(sqlite3_stmt *stmt) { return sqlite3_step(stmt); }
EXPORT int SIb4089165600bb7f5(sqlite3_stmt *stmt) { return sqlite3_stmt_readonly(stmt); }
EXPORT int SIbff6307869d58daf(sqlite3_stmt *stmt, int index) { return sqlite3_column_int(stmt, index); }
EXPORT sqlite3_int64 SIf8364af380546f2d(sqlite3_stmt *stmt, int index) { return sqlite3_column_int64(stmt, index); }
EXPORT const void *SIbc9b0b73a965892b(sqlite3_stmt *stmt, int index) { return sqlite3_column_blob(stmt, index); }
EXPORT int SId99ac2a61d035e11(sqlite3_stmt *stmt, int index) { return sqlite3_column_bytes(stmt, index); }
EXPORT int SI4983499b64278231(sqlite3_stmt *stmt, int index) { return sqlite3_column_type(stmt, index); }
EXPORT void SI4ceb9ee614df7639(sqlite3 *db, int (*func)(void *, int), void *user) { sqlite3_busy_handler(db, func, user); }
EXPORT void SI0a8f1a0337a9feb7(sqlite3 *db, int ops, int (*func)(void *), void *user) { sqlite3_progress_handler(db, ops, func, user); }
EXPORT int SI2c7820fd77bf7594(sqlite3 *db, int (*func)(void *, int, const char *, const char *, const char *, const char *), void *user) { return sqlite3_set_authorizer(db, func, user); }
EXPORT void *SI546abd8b90c0f48d(sqlite3 *db, void (*func)(void *, int, const char *, const char *, sqlite3_int64), void *user) { return sqlite3_update_hook(db, func, user); }
EXPORT void *SIfd52d1389825aac4(sqlite3 *db, int (*func)(void *), void *user) { return sqlite3_commit_hook(db, func, user); }
EXPORT int SI3f8b1cdb4dc92eff(sqlite3 *db, unsigned mask, int (*func)(unsigned, void *, void *, void *), void *user) { return sqlite3_trace_v2(db, mask, func, user); }
EXPORT int SIa069da76968b7553(int op) { return sqlite3_config(op); }
EXPORT void *SIea4313bfab0cfe57(sqlite3 *db, void (*func)(void *), void *user) { return sqlite3_rollback_hook(db, func, user); }
EXPORT int SI3d45b939740dff51(sqlite3 *db) { return sqlite3_get_autocommit(db); }
EXPORT const char *SIdfd4d81e1791b463(int rc) { return sqlite3_errstr(rc); }
