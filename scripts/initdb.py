#!/usr/bin/env python3
"""建立站点缺少的数据库：Userdb.db、题库文件（TK 表中 DbKind=1 的题库）、UserTestdb/UserTestdb.db。
用法：python3 scripts/initdb.py <站点目录>"""
import os, re, sqlite3, sys

root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
site = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else os.path.join(root, 'site'))


def create(path, schema):
    if os.path.exists(path) and os.path.getsize(path) > 0:
        return
    os.makedirs(os.path.dirname(path), exist_ok=True)
    con = sqlite3.connect(path)
    con.executescript(open(os.path.join(root, 'sql', schema), encoding='utf-8').read())
    con.commit()
    con.close()


for d in ('ExamMaindb', 'ExamLog', 'UserTestdb', 'image'):
    os.makedirs(os.path.join(site, d), exist_ok=True)
create(os.path.join(site, 'Userdb.db'), 'Userdb.sql')
create(os.path.join(site, 'UserTestdb', 'UserTestdb.db'), 'UserTestdb.sql')
config = open(os.path.join(site, 'Web.config'), encoding='utf-8').read()
tkdir = re.search(r'key="TKDbDir" value="([^"]*)"', config).group(1)
con = sqlite3.connect(os.path.join(site, 'Userdb.db'))
for (name,) in con.execute("SELECT AppEName FROM TK WHERE DbKind=1"):
    create(os.path.join(site, tkdir, name + '.dll'), 'TK.sql')
con.close()
