#define IDH_TOOL 1
