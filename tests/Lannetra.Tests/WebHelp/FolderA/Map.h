#define IDH_START 100
#define IDH_KONTEN 0x65
#define IDH_BUCHEN 102
#define IDH_ONLINE 103 Extend Online banking
